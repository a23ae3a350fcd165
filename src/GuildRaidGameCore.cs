/*
 * Runs the guild boss raid on top of the coop linked match, taking its waves from the boss socket.
 * Raid buffs freeze turn countdowns, add damage and raise heal chances. Enemy damage and heals are
 * logged and sent to the server through Boss_Damage. Round ends, wave changes and game clear send
 * the round-end log. A lost, stale or timed-out connection leads to a rejoin, to single play or to
 * the end of the game.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using System.Collections.Generic;

using System;
using Newtonsoft.Json;

public class GuildRaidGameCore : Coop_LinkMatch {

    #region Instantiate Phase
    protected override void SetGameMode()
    {
        currentMode = modeLinkGame = modeGuildBoss;
    }

    protected override IEnumerator Start()
    {
        // The socket state is set before the base start coroutine runs, and the battle chat is
        // cleared only after it completes.
        GlobalSocket.State = SocketState.InBattleGuild;
        yield return StartCoroutine(base.Start());
        ChatSocket.Instance[ChatSocket.ChatType.Battle].Clear();
    }
    #endregion

    #region Override Game Flow

    protected override bool checkWaveEnemyAlive(ref int waveNum, ref GameEngine_Battle.BattleWave wave)
    {
        // Steps past every fully dead wave: with Mode.wave at 2 and that wave cleared, waveNum
        // becomes 2, Mode.wave becomes 3 and wave becomes _waves[2]. The loop stops at the end of
        // _waves.
        while (wave.IsAllDead() && (int)Mode.wave < _waves.Count)
        {
            waveNum = (int)Mode.wave;
            Mode.wave++;
            wave = _waves[waveNum];
        }

        if (Mode.IsAllWaveClear())
        {
            StartCoroutine(GameClear());
            return false;// force return kill all thread.
        }
        else
        {
            return base.checkWaveEnemyAlive(ref waveNum, ref wave);
        }
    }

    protected override bool checkPetAlive(GameEngine_Pet.PetSerializedData_v2 petData)
    {
        // A pet at zero HP or below counts as dead without the base check.
        if (petData == null || petData.CurrentHP <= 0)
            return false;
        else
            return base.checkPetAlive(petData);
    }

    protected override void SetWaveFromData()
    {
        _waves = CoopBossSocket.Instance.waves;
        
    }

    protected internal override void decreaseTurn()
    {
        // True means no RaidFreeze.Attack buff is active, so one such buff skips the whole turn
        // countdown.
        bool freezeAttack = true;

        var attacks = modeGuildBoss.GetRaidBuffs<RaidFreeze>();
        foreach (var attack in attacks)
        {
            if (attack is RaidFreeze.Attack)
            {
                freezeAttack = false;
                break;
            }
        }

        if (freezeAttack)
            base.decreaseTurn();
    }

    internal override void descreaseEnemyPetsSkillTurn()
    {
        // The same rule applies to skill countdowns, using RaidFreeze.Skill buffs.
        bool freezeSkill = true;

        var skills = modeGuildBoss.GetRaidBuffs<RaidFreeze>();
        foreach (var skill in skills)
        {
            if (skill is RaidFreeze.Skill)
            {
                freezeSkill = false;
                break;
            }
        }

        if (freezeSkill)
            base.descreaseEnemyPetsSkillTurn();
    }

    protected override void roundEnd(int roundNumber)
    {
        base.roundEnd(roundNumber);

		sendRoundEndLogData();
    }

    protected override void hpStatusCheck()
    {
        base.hpStatusCheck();

        // Each active heart buff adds its extra to blockBalancer.healExtraChance after the base
        // check runs.
        var heartAwards = modeGuildBoss.GetRaidBuffs<RaidBlock.Heart>();

        foreach (var heart in heartAwards)
        {
            blockBalancer.healExtraChance += heart.extra;
        }
    }

    #region Pet
    /// <summary>
    /// 玩家 -> 怪物
    /// </summary>
    public override float damageOnPet(Pet attacker, Pet victim, float damage, bool couldSpread = true, bool log = true)
    {
        // Zero or negative damage skips the base calculation, but it is still logged and counted
        // as given.
        if (damage > 0f)
        {
            damage = base.damageOnPet(attacker, victim, damage, couldSpread, log);
        }

		if (victim.IsEnemy)
		{
			// Only player-dealt damage counts toward the guild mission total. All logged enemy
			// damage goes under "damage" with the victim's index in _enemyPets.
			if (attacker != null && attacker.IsPlayer)
				modeGuildBoss.missionMarker.totalDamage += (long)damage;
			if (log)
			{
				int index = _enemyPets.IndexOf(victim);
				insertLog("damage", index, damage);
			}
		}

        return damage;
    }

    public override void healOnPet(System.Single heal, Pet pet, Boolean withBuff = true, Boolean log = true)
    {
        base.healOnPet(heal, pet, withBuff, log);

        if(pet.IsEnemy)
        {
            if (log)
            {
                // Heals on enemies are logged under "heal" with the enemy's list index.
                int index = _enemyPets.IndexOf(pet);
                insertLog("heal", index, heal);
            }
        }
    }


    protected override void ReflectDamage(Pet pet, int reflect, BattleHitWriter.Attack hit = null)
    {
		base.ReflectDamage(pet, reflect, hit);
		if (reflect > 0 && pet.IsEnemy)
		{
			// A positive reflect onto an enemy is also reported to the server as boss damage.
			Boss_Damage(Boss_DamageJson(pet, reflect));
		}
    }
    #endregion

    #region Game Over
    protected override string GetQuitGameMessage(bool hostQuit = false)
    {
        return Localization.Get("guild_raid_discon");
    }

    internal override IEnumerator GameClear(bool force = false)
    {
		sendRoundEndLogData();

        return base.GameClear(force);
    }

	protected override void battleEnd(System.Action<JSONNode> callback, string cause = "")
	{
		// When the limit on rounds ends the battle, the callback waits until the player closes a
		// notice box. Any other cause passes the callback unchanged.
		if (cause == "Over Round Limit")
		{
			Action<JSONNode> afterAction = (JSONNode response) =>
			{
				Utility.ShowAlertMessageBox(Localization.Get("notice"), Localization.Get("overRoundLimit"), "", () =>
				{
					if (callback != null)
						callback(response);
				});
			};
			base.battleEnd(afterAction, cause);
		}
		else
			base.battleEnd(callback, cause);
	}

    protected override string setBattleEndApi(JSONNode postNode)
    {
        // player_count takes ids from coopQueue, skipping those starting with BOT, only when this
        // player is neither kicked nor switched to single play. It never drops below 1, so [A, B,
        // BOT1] gives 2 and an empty queue gives 1.
        postNode["t"] = new JSONData(GameTime.Instance.ServerUnixForCountDown);
        postNode["battle_coop_id"] = _currentBattle.Meta.BattleCoopId;
        postNode["single_play"] = switchToSingle.ToString();
        var lst = new List<string>();
        if (!isKickedMe && !switchToSingle)
        {
            foreach (var playerID in coopQueue)
            {

                if (playerID.StartsWith("BOT")) continue;
				else lst.AddUnqiue(playerID);
            }
        }

        postNode["player_count"] = Mathf.Max(1, lst.Count).ToString();

        postNode.Add("is_guild_battle", "1");

        return APIPath.CoopBattleEnd.Replace("%BATTLE_COOP_ID%", _currentBattle.Meta.BattleCoopId);
    }
    #endregion

    
	protected override IEnumerator NextWave()
	{
		if (Mode.wave > 0)
		{
			// 移除 Log 中的多餘傷害
			if (_damageLogProtectionData != null)
			{
				// Wave w reads protection row w-1, with one entry per enemy index.
				var protectionData = _damageLogProtectionData[(int)Mode.wave - 1].AsArray;

				if (protectionData != null)
				{
					for (int i = 0; i < protectionData.Count; i++)
					{
						if (enemyMaxHP.ContainsKey(i))
						{
							int recordDamage = protectionData[i]["damage"].AsInt;

							int totalHeal = protectionData[i]["totalHeal"].AsInt;
							int totalDamage = protectionData[i]["totalDamage"].AsInt;

							// 計算扣掉補血量的實際傷害
							int feedBackRequestDamage = enemyMaxHP[i] - totalDamage + totalHeal + 1;

							// With max HP 1000, total damage 1200 and total heal 300, the result
							// is 1000 - 1200 + 300 + 1 = 101. A negative result becomes 0, and the
							// recorded damage is only ever raised, never lowered.
							if (feedBackRequestDamage < 0)
                                feedBackRequestDamage = 0;
							
							if(feedBackRequestDamage > recordDamage)
                                protectionData[i]["damage"] = new JSONData(feedBackRequestDamage);
						}
					}
				}
			}

			// The log is sent only from the second wave on, after the adjustment above.
			sendRoundEndLogData();
		}

		return base.NextWave();
	}

	protected override bool checkPetMoveClear()
	{
		if (MoveGetRemain() <= 0)
		{
			return true;
		}

		return false;
	}

    public override void Boss_Damage(Pet pet)
    {
        var damageList = new List<JSONNode>();

        // Each target the player pet hit becomes one entry with its damage floored, and all
        // entries go out in a single call.
        foreach (var each in pet.AttackOnTarget)
        {
            if (pet.IsPlayer)
            {
                damageList.Add(Boss_DamageJson(each.Key, Mathf.FloorToInt(each.Value.damage)));
            }
        }

        Boss_Damage(damageList.ToArray());
    }

    protected override void GameModeExtraAbility(ref Pet pet)
    {
        // Scales attack by player max HP read as a percent, so a value of 150 multiplies atk by
        // 1.5.
        pet.Ability.atk *= Mode.GetPlayerHPMax(false) / 100f;

        base.GameModeExtraAbility(ref pet);
    }


    protected override void TeamHPCalculate(Pet pet, ref float petHP, ref float petMaxHP, ref float teamHP, ref float teamMaxHP)
    {
        // Pet HP is floored at 1 before the team total, so a fallen pet still adds 1.
        petHP = Mathf.Max (1f, pet.GetHP ());
        base.TeamHPCalculate(pet, ref petHP, ref petMaxHP, ref teamHP, ref teamMaxHP);
    }

    protected override void GuildRaidSendDamage(Pet sender)
    {
        if (sender.IsPlayer)
        {
            Boss_Damage(sender);
        }
    }

    protected override void GuildRaidEnemyHeal(Pet target, float heal, bool log, bool isHeal = false)
    {
        // Only logged heals on enemies reach the server, floored to int and passed with isHeal.
        if (target.IsEnemy & log)
        {
            

            Boss_Damage(Boss_DamageJson(target, Mathf.FloorToInt(heal), isHeal));
        }
    }
    
    protected override void SendBattleSocket()
    {
        if (hasSocket)
        {
            // Emits boss_battle_end with an empty object, and only when a socket exists.
            var node = SimpleJSON.JSONNode.Parse("{}");

            GlobalSocket.Socket.Emit("boss_battle_end", node);
        }
    }

    protected override void GuildBuffTurnCalculate(ref float buffedDamage, Pet pet)
    {
        if (pet.IsPlayer)
        {
            var mode = modeGuildBoss;

            // Every Attack buff computes its addon from the same pre-addon damage, and the sum is
            // added once at the end.
            float addonDamage = 0f;
            var buffs = mode.GetRaidBuffs<RaidAbility>();
            foreach (RaidAbility buff in buffs)
            {
                if (buff is RaidAbility.Attack)
                {
                    addonDamage += buff.GetAddon(buffedDamage, pet.GetClan().ID, (int)pet.GetProperty());
                }
            }
            buffedDamage += addonDamage;
        }
    }

    protected override void GuildBuffDamageCalculate(ref List<float> buffedDamage, Pet sender, Pet target, float oriDamage, BlockType blockType)
    {
        if (sender.IsPlayer)
        {
            var mode = modeGuildBoss;

            // Up buffs add a delta for player attacks and Down buffs subtract one for hits on
            // players, both computed from the original damage and block type.
            var buffs = mode.GetRaidBuffs<RaidDamage.Up>();

            foreach (var buff in buffs)
            {
                buffedDamage.Add(buff.GetDelta(oriDamage, blockType));
            }
        }

        if (target.IsPlayer)
        {
            var mode = modeGuildBoss;

            var buffs = mode.GetRaidBuffs<RaidDamage.Down>();

            foreach (var buff in buffs)
            {
                buffedDamage.Add(-buff.GetDelta(oriDamage, blockType));
            }
        }
    }

    protected override void SetupRestorePageID()
    {
        MainGameController.RunningGame.RestorePageAction.PageId = RestorePageId.GuildBoss;
    }
	#endregion

    public override void CheckGuildMission()
    {
        modeGuildBoss.missionMarker.SendComplete ();
        base.CheckGuildMission();
    }

    #region New Player Join
    public override IEnumerator OnNewPlayerJoined(JSONObject json)
    {
        if (json ["total_user"] != null) {
            modeGuildBoss.raidUi.memberCount.text = json ["total_user"].ToString();
        }
        yield return StartCoroutine(base.OnNewPlayerJoined (json));
    }

    #endregion


    #region Damage && Disconnect

    public override void DamageFromSocket()
    {
        var socket = GlobalSocket.Instance;
        // Registers the global socket with silent off if it isn't registered yet. Cached boss
        // damage is applied only during play.
        if (!socket.isRegistered)
        {
            socket.slient = false;
            socket.Register();
        }
        

        if (_gameState == GameState.GAME_PLAYING)
        {
            BossDamageFromCache();
        }
    }

    public override void Disconnect(bool me = true, bool hostQuit = false)
    {
        // Any disconnect before the game ends force-quits, whatever me is.
        if (_gameEnd == false)
            ForceQuitGame(hostQuit);

    }


    protected override IEnumerator SwitchSingle(bool slient)
    {

        // A joined player drops the socket and rejoins the guild before single play starts.
        if (isJoined)
        {
            DestroySocketImmediate();

            yield return StartCoroutine(GuildReJoin());
        }


        yield return StartCoroutine(base.SwitchSingle(slient));
    }


    public override IEnumerator GuildReJoin()
    {
        yield return StartCoroutine(base.GuildReJoin());

        if (!_gameEnd)
        {
            Utility.showLoadingIndicator(false, 0);//隱藏 loading icon
            yield return StartCoroutine(SocketReJoin(1));
            Utility.hideHalfLoadingIndicator();
        }
    }


    public override void GuildRaidPauseApp(bool pause)
    {
        base.GuildRaidPauseApp(pause);

        if (pause == false)
        {
            // On resume, a timed-out raid quits at once, and otherwise the socket is dropped
            // immediately.
            if (modeGuildBoss.CheckTimeout())
            {
                TimeoutQuitGame();
                return;
            }

            DestroySocketImmediate();
        }
    }

    public override void GuildCheckPackageLost(int targetPackage, int recivePackage)
    {
        // With target 50, received 40 and coopLostToSingle 5, the gap is 10 > 5, so this player
        // switches to single play.
        if ((targetPackage - recivePackage) > Config.Data.coopLostToSingle)
        {
            SwitchToCoopSingle(false);//flag this player effective only
        }
    }

    public override string GetDisconnectMessage()
    {
        return Localization.Get("guild_raid_discon");
    }

    public override IEnumerator WaveDataNotSync()
    {

        //等訊息視窗清除
        while (showMsgBox != null)
        {
            yield return null;
        }

        // The not-synced game over runs only after any open message box has closed.
        yield return StartCoroutine(GameOver(SocketReason.GuildNotSync, false, false));
    }
    #endregion




}
