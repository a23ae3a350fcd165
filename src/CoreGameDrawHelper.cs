/// <summary>
/// Picks a random special block type from a level's list, using the random table given at
/// construction. Both level methods draw under the same push-block key.
/// </summary>
public class CoreGameDrawHelper
{
	private RandomTable _rTable;

	public CoreGameDrawHelper(RandomTable randClass)
	{
		_rTable = randClass;
	}

	public BlockType DrawSpecialBlock(RandomTable RTable, BlockType[] DrawList, string Key = "")
	{
		BlockType blockType = BlockType.NONE;
		// A null table or a null or empty list yields NONE.
		if (RTable != null && DrawList != null && DrawList.Length > 0)
		{
			int index = RTable.Next(DrawList.Length, Key);
			blockType = DrawList[index];
		}
		return blockType;
	}

	public BlockType DrawLv1SpecialBlock()
	{
		return DrawSpecialBlock(_rTable, Block.Lv1SpecialBlocks, RandomTable.RT_KEY_PUSHBLOCK);
	}

	public BlockType DrawLv2SpecialBlock()
	{
		return DrawSpecialBlock(_rTable, Block.Lv2SpecialBlocks, RandomTable.RT_KEY_PUSHBLOCK);
	}
}
