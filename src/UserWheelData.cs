using SimpleJSON;
using UniRx;

/// <summary>
/// The player's lucky-wheel record ("user_record"): wheel coins and chips held, and the free draws
/// left ("free_draw"). The values are reactive so that labels bound to them follow a refresh.
/// </summary>
public class UserWheelData
{
    public WheelType wheelType;
    public ReactiveProperty<int> coin = new ReactiveProperty<int>(0);
    public ReactiveProperty<int> chip = new ReactiveProperty<int>(0);
    public ReactiveProperty<int> freeDraw = new ReactiveProperty<int>(0);

    public UserWheelData()
    {
    }

    public UserWheelData(JSONNode node)
    {
        if (node == null)
            return;
        wheelType = (WheelType)node["type"].AsInt;
        coin.Value = node["coin"].AsInt;
        chip.Value = node["chip"].AsInt;
        freeDraw.Value = node["free_draw"].AsInt;
    }

    /// <summary>
    /// Copies another record's values into this one, keeping the same reactive properties.
    /// </summary>
    public void Update(UserWheelData other)
    {
        if (other == null)
            return;
        wheelType = other.wheelType;
        coin.Value = other.coin.Value;
        chip.Value = other.chip.Value;
        freeDraw.Value = other.freeDraw.Value;
    }
}
