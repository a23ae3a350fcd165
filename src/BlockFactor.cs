/// <summary>
/// Applies elemental matchups to damage. The four colours form a cycle where red beats green, green
/// beats yellow, yellow beats blue and blue beats red. The reverse direction weakens damage, and
/// dark weakens against all four.
/// </summary>
public static class BlockFactor
{
	public static bool IsDamageUp(BlockType from, BlockType to)
	{
		if (from == to)
		{
			return false;
		}
		if (from == BlockType.COLOR_RED && to == BlockType.COLOR_GREEN)
		{
			return true;
		}
		if (from == BlockType.COLOR_BLUE && to == BlockType.COLOR_RED)
		{
			return true;
		}
		if (from == BlockType.COLOR_GREEN && to == BlockType.COLOR_YELLOW)
		{
			return true;
		}
		if (from == BlockType.COLOR_YELLOW && to == BlockType.COLOR_BLUE)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Same-type pairs and dark against dark return false.
	/// </summary>
	public static bool IsDamageDown(BlockType from, BlockType to)
	{
		if (from == to)
		{
			return false;
		}
		if (from == BlockType.COLOR_RED && to == BlockType.COLOR_BLUE)
		{
			return true;
		}
		if (from == BlockType.COLOR_BLUE && to == BlockType.COLOR_YELLOW)
		{
			return true;
		}
		if (from == BlockType.COLOR_GREEN && to == BlockType.COLOR_RED)
		{
			return true;
		}
		if (from == BlockType.COLOR_YELLOW && to == BlockType.COLOR_GREEN)
		{
			return true;
		}
		if (from == BlockType.COLOR_DARK)
		{
			if (to == BlockType.COLOR_RED || to == BlockType.COLOR_BLUE || to == BlockType.COLOR_GREEN || to == BlockType.COLOR_YELLOW)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// An advantage returns the increase factor, a disadvantage the decrease factor, and anything
	/// else 1. For example, blue against red returns Config.DamageFactorInc.
	/// </summary>
	public static float DamageFactor(BlockType from, BlockType to)
	{
		if (IsDamageUp(from, to))
		{
			return Config.DamageFactorInc;
		}
		if (IsDamageDown(from, to))
		{
			return Config.DamageFactorDec;
		}
		return 1;
	}
	
	/// <summary>
	/// Same rule as DamageFactor, but reads the PVP factors from Config.
	/// </summary>
	public static float PVPDamageFactor(BlockType from, BlockType to)
	{
		if (IsDamageUp(from, to))
		{
			return Config.PVPDamageFactorInc;
		}
		if (IsDamageDown(from, to))
		{
			return Config.PVPDamageFactorDec;
		}
		return 1;
	}
}
