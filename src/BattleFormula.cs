/// <summary>
/// Battle maths: pet damage from the tiles erased and the combo, and the share of a pet's stats
/// added to the team.
/// </summary>
public class BattleFormula {
    public static float CalculatePetDamage(float destroyedRune, float petAttack, int combo, float comboDamageMultipleWithExtra) {
        float finalAttack = petAttack;

        // Three tiles give full attack and fewer scale it down, so 2 gives 2/3. Five tiles give
        // 1+2*blockDamageOver3.
        if (destroyedRune <= 3) {
            finalAttack *= destroyedRune / 3.0f;
        } else {
            finalAttack *= 1.0f + (destroyedRune - 3) * Config.blockDamageOver3;
        }

        // Combo 3 multiplies attack by 1+2*comboDamageMultipleWithExtra.
        if (combo > 1) {
            finalAttack *= 1.0f + ((combo - 1) * comboDamageMultipleWithExtra);
        }

        return finalAttack;
    }

    //計算上陣神力的加成能力
    public static void CalculateAddPetGodAbility(float godHpMax, float godAtk, float godRhp, float godInTeamPercent, bool isPVP, out float addedGodHp, out float addedGodAtk, out float addedGodRhp) {
        float finalPercent = godInTeamPercent;
        addedGodHp = 0;
        addedGodAtk = 0;
        addedGodRhp = 0;

        // Each added stat is the pet stat times godInTeamPercent, counted only when its Config
        // switch is on. In PVP it is then scaled by the PVP multiple.
        if (Config.godHPInTeam)
            addedGodHp = addedGodHp + godHpMax * finalPercent;
        if (Config.godATKInTeam)
            addedGodAtk = addedGodAtk + godAtk * finalPercent;
        if (Config.godRecoverInTeam)
            addedGodRhp = addedGodRhp + godRhp * finalPercent;

        if (isPVP == true) {
            addedGodHp = addedGodHp * Config.pvpHpMultiple;
            addedGodAtk = addedGodAtk * Config.pvpAtkMultiple;
            addedGodRhp = addedGodRhp * Config.pvpRhpMultiple;
        }
    }
}
