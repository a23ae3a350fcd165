/*
 * Holds four integers for an extra attack across rounds; when unset, roundPerAdd is 1, endRound is
 * 9999 and the other two are 0.
 */
using LitJson;
using GameEngine_Data;
using GameEngine_Data.GameLogic;
using GameEngine_Data.Data_Formats;
using GameEngine_Pet;
using GameEngine_Data.Content_Display;
using GameEngine_Pet.Classes;
using SimpleJSON;
using GameEngine_Pet.Management;
using GameEngine_UI;

using GameEngine_Data.Pokemon;

namespace GameEngine_Battle
{
    public class ExtraAttackData
    {
        public int startRound;
        public int attackPercent;
        public int roundPerAdd = 1;
        public int endRound = 9999;

    }
} //namespace
