/*
 * Serializes a board and answers small rule checks. Block types are read from the top row down and
 * left to right within each row, skipping empty cells. They are written as a JSON array, UTF-8
 * encoded and Base64 wrapped. JsonToBlocks undoes only the Base64 and UTF-8 steps, returns the
 * JSON text and does not use secret.
 */
using System.Collections.Generic;
using System.Text;
using LitJson;

public class CoreGameHelper
{
	public static string BlocksToJson(Block[,] Tiles)
	{
		List<int> list = new List<int>();
		if (Tiles != null)
		{
			for (int num = ECoreGame.GAME_TILE_ROW - 1; num >= 0; num--)
			{
				for (int i = 0; i < ECoreGame.GAME_TILE_COLUMN; i++)
				{
					// Tiles is indexed column first, then row.
					Block block = Tiles[i, num];
					if (block != null)
					{
						list.Add(block._type);
					}
				}
			}
		}
		string s = JsonMapper.ToJson(list);
		byte[] bytes = Encoding.UTF8.GetBytes(s);
		return System.Convert.ToBase64String(bytes);
	}

	public static string JsonToBlocks(string json, string secret)
	{
		byte[] bytes = System.Convert.FromBase64String(json);
		return Encoding.UTF8.GetString(bytes);
	}

	public static bool IsClockTowerChaper(string ChapterID)
	{
		if (ChapterID == "997" || ChapterID == "998")
		{
			return true;
		}
		return false;
	}

	public static int BlockTypeIntFromPropertyId(int ID)
	{
		int result = -1;
		// IDs up to 5, zero and negatives included, pass through unchanged, while 6 and anything
		// above 9 give -1.
		if (ID <= 5)
		{
			result = ID;
		}
		else if (ID == 7)
		{
			result = 231;
		}
		else if (ID == 8 || ID == 9)
		{
			result = 998;
		}
		return result;
	}

	public static bool CanPauseGame(GameState state)
	{
		bool result = true;
		switch (state)
		{
		case GameState.GAME_RUNNING_SKILL_3TIMES:
		case GameState.GAME_RUNNING_SKILL_BIG_BOMB:
		case GameState.GAME_RESULT:
		case GameState.GAME_RESULT_SCORE_SUMMARY:
		case GameState.GAME_EASTER:
			result = false;
			break;
		}
		return result;
	}

	public static bool CanUpdate(GameState state)
	{
		bool result = true;
		if (state == GameState.GAME_ENTRY)
		{
			result = false;
		}
		return result;
	}
}
