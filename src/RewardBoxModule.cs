/*
 * Shows one reward box on a progress ladder as a button whose sprite, bobbing tween, particles and
 * prompt icon follow its state, and reports clicks with its ID. Only the BoxState setter calls
 * UpdateBoxState, so the visuals change only through that property. ID must be set before a click
 * for the delegate to receive the right reward.
 */
using UnityEngine;

public class RewardBoxModule : UIButtonModule
{
	public enum RewardBoxState
	{
		Closed,
		Reached,
		Opened
	}
	
	public delegate void RewardBoxClickedDelegate(int rewardID);
	public RewardBoxClickedDelegate onRewardBoxDelegateClicked;

	private const string BOX_CLOSED = "Btn_Reward_01";
	private const string BOX_REACHED = "Btn_Reward_01";
	private const string BOX_OPENED = "Btn_Reward_02";

	[SerializeField] protected UISprite	m_LightBG;
		
	public GameObject					m_Particle;

	public GameObject promptIcon;
	
	public TweenPosition				tweenPosition;

	// Note: Hard coded to false for the time being to prevent crashes when the USE IN sale page gets built.
	public bool isLast = false;
	
	RewardBoxState 	m_State;

	private int 	m_id;
	
	#region life cycle
	
	void OnDestroy()
	{
        if ( m_UILabel != null )
        {
            GameObject.Destroy( m_UILabel.gameObject );
        }
	}
		
	/// <summary>
	/// Closed and Reached share a sprite; only Reached turns on the tween, the particles and the
	/// prompt.
	/// </summary>
	void UpdateBoxState()
	{
		switch(m_State)
		{
				// v1.0, the new treasure box needs not to show with the regular one when reached
				case RewardBoxState.Closed:
				case RewardBoxState.Reached:
					Btn.normalSprite = isLast ? BOX_CLOSED : BOX_CLOSED;
					break;
				case RewardBoxState.Opened:
					Btn.normalSprite = BOX_OPENED;
					break;
		}
		
		if(tweenPosition != null)
		{
			// From and to are taken from the current position on each update, so the tween bobs
			// three units up from wherever the box sits now.
			tweenPosition.from = transform.localPosition;
			tweenPosition.to = transform.localPosition + new Vector3(0.0f, 3.0f, 0.0f);
			tweenPosition.enabled = m_State == RewardBoxState.Reached;
		}		

		// m_Particle must be assigned, since it is used here without a null check.
		m_Particle.SetActive(m_State == RewardBoxState.Reached);

		if ( promptIcon != null )
		{
			promptIcon.SetActive( m_State == RewardBoxState.Reached );
		}
	}

	// Use this for initialization
	void Awake () {
	}
	
	// Use this for initialization
	void Start () {
	}

	#endregion

	#region Public method
	
	public RewardBoxState BoxState
	{
		get
		{
			return m_State;
		}
		set
		{
			m_State = value;

			UpdateBoxState();
		}
	}

	public void OnBoxClicked() {
		SoundManger.PlaySound (SoundManger.SoundEffectType.btn_nonFooter);
		// With no listener, a click only plays the sound.
		if (onRewardBoxDelegateClicked != null) {
			onRewardBoxDelegateClicked (ID);
		}
	}

	public int ID
	{
		get
		{
			return m_id;
		}
		set
		{
			m_id = value;
		}
	}
		
	#endregion
}
