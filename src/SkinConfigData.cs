/*
 * A ScriptableObject holding a single switch for the skin system, which is on by default.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Config", menuName = "Selvotro/Skin Config Data")]
public class SkinConfigData : ScriptableObject
{
	[Header("是否開啟系統")]
	public bool Active = true;
}
