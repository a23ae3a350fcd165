/*
 * Parses one round log and compares its version, user, battle, wave, round and move against the
 * values set on the public fields, storing the first mismatch in Code. Callers set the fields,
 * call Validate, then read Code or Passed.
 */
using SimpleJSON;

/// <summary>
/// Checks one round log sent for verification: it must be readable and belong to the battle,
/// player, wave, round and move that the request names.
/// </summary>
public class BattleValidation
{
    public enum ResultCode
    {
        Passed = 0,
        Unreadable = 1,
        VersionMismatch = 2,
        UserMismatch = 3,
        BattleMismatch = 4,
        StepMismatch = 5
    }

    public string Ver = string.Empty;
    public string Uid = string.Empty;
    public string Battle = string.Empty;
    public int wave;
    public int round;
    public int move;

    public ResultCode Code { get; private set; }

    public bool Passed
    {
        get { return Code == ResultCode.Passed; }
    }

    public void Validate(string json)
    {
        JSONNode log = null;
        try
        {
            log = JSON.Parse(json);
        }
        catch
        {
        }
        // A parse that throws and a parse that yields null both end here as Unreadable, and no
        // later check runs.
        if (log == null)
        {
            Code = ResultCode.Unreadable;
            return;
        }
        // Checks run in enum order and the first mismatch wins. A field the log lacks is not
        // compared.
        if (log["ver"] != null && log["ver"].Value != Ver)
        {
            Code = ResultCode.VersionMismatch;
        }
        else if (log["uid"] != null && log["uid"].Value != Uid)
        {
            Code = ResultCode.UserMismatch;
        }
        else if (log["battle"] != null && log["battle"].Value != Battle)
        {
            Code = ResultCode.BattleMismatch;
        }
        else if ((log["wave"] != null && log["wave"].AsInt != wave)
            || (log["round"] != null && log["round"].AsInt != round)
            || (log["move"] != null && log["move"].AsInt != move))
        {
            Code = ResultCode.StepMismatch;
        }
        else
        {
            Code = ResultCode.Passed;
        }
    }
}
