/*
 * Manages one player's hand in a domino game: it spawns hand tiles, keeps them in m_OnHandList,
 * marks which ones are playable, and reports turn events to a host. Turns are driven from outside:
 * InitPlayer hooks the board's drop event to DropDominoOnBoard, OnStartTurn and OnPlayTurn mark
 * the player as playing, and a drop or a pass schedules OnEndTurn, which notifies the host.
 * ClearPlayer hands each hand tile to CGameSetting.SetCache under "DOMINO_ON_HAND", and both spawn
 * methods try GetCache before instantiating the prefab. m_DelaySpawnDomino staggers the deal
 * animations and is reset at turn boundaries. The hand is saved and loaded as a JSON list of
 * CDominoData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyClasses;
using TinyJSON;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CPlayer : MonoBehaviour, ISavableObject 
{
	#region FIELDS
	[Header ("Data")]
	[SerializeField] protected CPlayerData m_Data 				    = null;

	[Header ("Configs")]
	[SerializeField] protected Transform m_OnHandRoot			    = null;
	/// <summary>
	/// Replaced in InitPlayer by the prefab loaded from Resources, so an inspector value here is
	/// not kept; it is instantiated only when the cache yields nothing.
	/// </summary>
	[SerializeField] protected CDominoOnHand m_DominoPrefabs	    = null;
	[SerializeField] protected CDeck m_Deck 					    = null;
	[SerializeField] protected CBoard m_Board 					    = null;
	[SerializeField] protected CHost m_Host 					    = null;

	[Header ("Additive")]
	[SerializeField] protected EGameMode m_Mode				  	    = EGameMode.NONE;

	[Header ("On Hands")]
	[SerializeField] protected int m_FirstDominoesOnHand = 			7;
	[SerializeField] protected List<CDominoOnHand> m_OnHandList 	= new List<CDominoOnHand>();

	[Header ("Control")]
	[SerializeField] protected int m_TurnIndex 						= -1;
	/// <summary>
	/// Each animated deal adds 0.3 s here, so the seventh tile starts moving 2.1 s after the first
	/// draw; OnPlayFirstTurn waits this sum plus one second.
	/// </summary>
	protected float m_DelaySpawnDomino								= 0.0f;

	/// <summary>
	/// Both are filled by LoadAdditionObject, which must run before InitPlayer and OnPassTurn
	/// because those call SetActive and read the position without null checks.
	/// </summary>
	protected GameObject m_DisplayRootObj						    = null;
	protected GameObject m_PassTurnObj 								= null;
	protected ScrollRect m_ScrollRect 								= null;
	/// <summary>
	/// Looked up only when a ScrollView child exists; while they are null, IsNearestEndPoint
	/// returns false.
	/// </summary>
	protected GameObject m_OnHandEndPoint_1							= null;
	protected GameObject m_OnHandEndPoint_2 						= null;

	public RectTransform rectTransform 							    = null;
	public bool isPassThisTurn 										= false;

    /// <summary>
    /// Set at turn start and cleared on pass, drop and end of turn; IsPlaying combines it with the
    /// host's turn check to gate OnAutoPlay.
    /// </summary>
    protected bool m_IsPlaying                                      = false;
	#endregion

	#region PROPERTIES
	public CPlayerData 			data 				{ get{ return m_Data; } protected set{ m_Data = value; } }
	public CPlayerData.ETeam 	team 				{ get{ return m_Data.team; } set{ m_Data.team = value; } }
	public EGameMode 			mode 				{ get{ return m_Mode; } set{ m_Mode = value; } }
	public int 					firstDominoesOnHand { get{ return m_FirstDominoesOnHand; } set{ m_FirstDominoesOnHand = value; } }
	public List<CDominoOnHand> 	onHand 				{ get{ return m_OnHandList; } protected set{ m_OnHandList = value; } }
	public int 					turnIndex 			{ get{ return m_TurnIndex; } set{ m_TurnIndex = value; } }
	public CDeck 				deck 				{ get{ return m_Deck; } set{ m_Deck = value; } }
	public CBoard 				board 				{ get{ return m_Board; } set{ m_Board = value; } }
	public CHost 				host 				{ get{ return m_Host; } set{ m_Host = value; } }
	#endregion

	#region UNITY METHODS
	protected virtual void Awake()
	{
		// The result is null when the object has no RectTransform.
		rectTransform = (transform as RectTransform);
	}

	protected virtual void LateUpdate()
	{
		OnScaleDominoBaseEndPoint();
	}
	#endregion

	#region VIRTUAL METHODS
	public virtual void InitPlayer()
	{
		// Removing before adding keeps repeated InitPlayer calls from registering the handler
		// twice.
		m_Board.OnDominoOnBoard.RemoveListener (DropDominoOnBoard);
		m_Board.OnDominoOnBoard.AddListener (DropDominoOnBoard);

		m_OnHandList = new List<CDominoOnHand>();

		GameObject _onHandRootObj = MyUtilities.FindObjectInAllLayers (gameObject, "OnHandRoot");
		// Falls back to this object's own transform when no "OnHandRoot" child is found.
		m_OnHandRoot = (_onHandRootObj != null) ? _onHandRootObj.transform : transform;

		m_DominoPrefabs = Resources.Load<CDominoOnHand> ("Dominoes/DominoOnHand");

		m_PassTurnObj.SetActive (false);

		GameObject _scrollView = MyUtilities.FindObjectInAllLayers (gameObject, "ScrollView");
		if (_scrollView != null) {
			m_ScrollRect = _scrollView.GetComponent<ScrollRect>();
			m_OnHandEndPoint_1 = MyUtilities.FindObjectInAllLayers (gameObject, "OnHandEndPoint (1)");
			m_OnHandEndPoint_2 = MyUtilities.FindObjectInAllLayers (gameObject, "OnHandEndPoint (2)");
		}

		isPassThisTurn = false;

		FocusAllOnHand();
	}

	public virtual void ClearPlayer()
	{
		// Cancels pending Invoke calls (OnEndTurn, DisablePassTurn, HandleOnPlayFirstTurn) so none
		// fires after the hand is cleared.
		CancelInvoke();
		StopAllCoroutines();

		// Removes every listener on the board event, including those of other players, so each
		// player must call InitPlayer again.
		m_Board.OnDominoOnBoard.RemoveAllListeners();

		CDominoOnHand _domino = null;
		// Walks the root's children rather than the list, so tiles still under the root are
		// recycled too; each child must carry a CDominoOnHand.
		for (int i = 0; i < m_OnHandRoot.childCount; i++) {
			_domino = m_OnHandRoot.GetChild (i).GetComponent<CDominoOnHand>();
				
			_domino.SetFocus (true);
			_domino.Clear();
			_domino.gameObject.SetActive (false);
            CGameSetting.SetCache ("DOMINO_ON_HAND", _domino);
		}

		m_OnHandList.Clear ();
		m_OnHandList.TrimExcess();

		if (m_ScrollRect != null) {
			m_ScrollRect.onValueChanged.RemoveAllListeners();
		}

		m_DelaySpawnDomino = 0.0f;
		isPassThisTurn = false;
        m_IsPlaying = false;
	}

	public virtual void OnPlayFirstTurn(EGameMode gameMode)
	{
		m_Mode = gameMode;
        m_IsPlaying = true;

		// The wait covers the deal animations: after seven animated deals the delay is 2.1 s, so
		// the first turn runs at 3.1 s.
		Invoke ("HandleOnPlayFirstTurn", m_DelaySpawnDomino + 1.0f);
	}

	public virtual void HandleOnPlayFirstTurn()
	{
		// In ALL_FIVES the highest-ranked tile is played automatically when the board accepts it;
		// other modes only highlight that tile for the player.
		switch (m_Mode) {
		case EGameMode.ALL_FIVES:
			CDominoOnHand _domino = GetHighestDomino();
			if (_domino != null && m_Board.IsOnHandCanPlay (_domino)) {
				m_Board.OnDropDominoWith (_domino, _domino.dragObject.position);
				m_Host.isPlayedGame = true;
			}
			break;

		default:
			FocusHighestPointsOnHand();
			break;
		}

		m_DelaySpawnDomino = 0.0f;
	}

    public virtual void OnStartTurn()
    {
        if (m_Host == null || !m_Host.isGamePlaying) {
            return;
        }

        FocusDominoesOnHand();
        m_DelaySpawnDomino = 0.0f;

        isPassThisTurn = false;
        m_IsPlaying = true;
    }

	public virtual void OnPassTurn()
	{
		if (m_Host == null || !m_Host.isGamePlaying) {
			return;
		}

        // The pass marker appears over the display root; it is hidden after 0.75 s, and the turn
        // ends after 1 s.
        m_PassTurnObj.SetActive (true);
        m_PassTurnObj.transform.position = m_DisplayRootObj.transform.position;

        isPassThisTurn = true;
        m_IsPlaying = false;

        Invoke ("OnEndTurn", 1.0f);
        Invoke ("DisablePassTurn", 0.75f);
	}

    private void DisablePassTurn()
    {
        m_PassTurnObj.SetActive (false);
    }

    public virtual void OnPlayTurn()
    {
        if (m_Host == null || !m_Host.isGamePlaying) {
            return;
        }

        isPassThisTurn = false;
        m_IsPlaying = true;

        if (m_ScrollRect != null) {
            m_ScrollRect.horizontalNormalizedPosition = 0.5f;
            // For example, with a first hand of 7, scrolling turns on only when the hand holds 9
            // or more tiles, the same rule as IsEnableScrollrect.
            m_ScrollRect.enabled = (m_OnHandList.Count > m_FirstDominoesOnHand + 1);
        }
    }

	public virtual void OnEndTurn()
	{
		if (m_Host == null || !m_Host.isGamePlaying) {
			return;
		}

        // The host is told first, then every tile is refocused and scrolling is disabled until the
        // next turn.
        m_Host.OnPlayerEndTurn();

		FocusAllOnHand();

		if (m_ScrollRect != null) {
			m_ScrollRect.horizontalNormalizedPosition = 0.5f;
			m_ScrollRect.enabled = false;
		}

        m_IsPlaying = false;
	}
	#endregion

	#region CLASS METHODS
	// If some dominoes on hand can game play
	public virtual bool CheckCanPlay()
	{
		// An empty board accepts any opening tile, so the player can always play.
		if (m_Board.playingDominoes.Count == 0) {
			return true;
		}

		if (m_OnHandList.Count == 0) {
			return false;
		}

		CDominoOnHand _domino;
		bool _value = false;

		for (int i = 0; i < m_OnHandList.Count; i++) {
			_domino = m_OnHandList [i];
			// Once a playable tile is found, the || skips the board check for the remaining tiles.
			_value = _value || m_Board.IsOnHandCanPlay (_domino);
		}

		return _value;
	}

	public virtual CDominoOnHand DrawRandomADomino()
	{
		CDominoData _domino = m_Deck.DrawRandom ();

		if (_domino != null) {
			return OnHandADomino (_domino);
		}

		return null;
	}

	/// <summary>
	/// Reports through complete whether the player can play: true at once if a tile fits, false if
	/// the deck is empty, otherwise the deck is opened and its callback draws one tile per call
	/// until a tile fits or the deck runs out.
	/// </summary>
	public virtual void OpenDrawADomino(Action<bool> complete)
	{
        if (CheckCanPlay()) {
            complete (true);
            m_Deck.CloseDeck();
        } else {
            if (complete != null) {
                if (m_Deck.Count == 0) {
                    complete (false);
                    m_Deck.CloseDeck();
                } else {
                    m_Deck.OpenDeck (delegate {
                        CDominoOnHand _domino = DrawRandomADomino();
                        // Resetting after each draw keeps the next drawn tile's delay at 0.3 s
                        // instead of letting it grow.
                        m_DelaySpawnDomino = 0.0f;

                        m_Host.OnLoadGameDisplay();

                        if (CheckCanPlay()) {
                            complete (true);
                            m_Deck.CloseDeck();
                            _domino.SetFocus (true);
                        } else {
                            if (m_Deck.Count == 0) {
                                complete (false);
                                m_Deck.CloseDeck();
                            }

                            // The new tile is shown unfocused when it still cannot be played; the
                            // deck stays open while tiles remain.
                            _domino.SetFocus (false);
                        }
                    });
                }
            }
        }
	}

	/// <summary>
	/// Plays the playable tile with the highest Rank, only while it is this player's turn and
	/// m_IsPlaying is set; on equal ranks the earlier tile wins.
	/// </summary>
	public virtual bool OnAutoPlay()
	{
        if (m_Host == null || !m_Host.isGamePlaying) {
			return false;
		}

        if (!IsPlaying ()) {
            return false;
        }

		if (m_OnHandList.Count == 0) {
			return false;
		}			

		CDominoOnHand _domino = null;
		// A start far below any expected rank lets the first playable tile always be taken.
		int _value = -9999;

		for (int i = 0; i < m_OnHandList.Count; i++) {
			if (m_Board.IsOnHandCanPlay (m_OnHandList [i]) && _value < m_OnHandList [i].value.Rank()) {
				_domino = m_OnHandList [i];
				_value = _domino.value.Rank ();
			}
		}

		if (_domino != null) {
			m_Board.OnDropDominoWith (_domino, _domino.dragObject.position);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Draws without animation pauses until a tile fits or the deck is empty, then reports whether
	/// the hand can play.
	/// </summary>
	public virtual bool OnAutoDrawDomino()
	{
		if (m_Deck.Count == 0) {
			return false;
		}			

		while (!CheckCanPlay()) {
			DrawRandomADomino ();

			if (m_Deck.Count == 0) {
				break;
			}
		}

		return CheckCanPlay ();
	}

	/// <summary>
	/// The tile starts under the deck's hold point and animates toward this player's position after
	/// the accumulated delay; only when the animation completes is it reparented under the hand
	/// root, a pick sound played and the scroll view moved to its right end.
	/// </summary>
	public virtual CDominoOnHand OnHandADomino(CDominoData data)
	{
		if (data == null) {
			return null;
		}

        CDominoOnHand _domino = CGameSetting.GetCache ("DOMINO_ON_HAND") as CDominoOnHand;
        if (_domino == null) {
            _domino = Instantiate<CDominoOnHand> (m_DominoPrefabs);
		}
        _domino.InitDomino ();
		_domino.Clear();

		_domino.Set (-1, data);

		_domino.gameObject.SetActive (true);
		_domino.transform.SetParent (m_Deck.holdOnDeck);
		_domino.transform.localPosition = Vector3.zero;
		_domino.transform.localRotation = Quaternion.identity;

		_domino.value.position = Vector3.zero.ToV3String();
		_domino.value.rotation = Vector3.zero.ToV3String();

		m_OnHandList.Add (_domino);
		m_DelaySpawnDomino += 0.3f;

		// The target is this player's world position expressed in the deck holder's local space,
		// since the tile is still parented there.
		_domino.SetLocalTransformWith (m_DelaySpawnDomino, Vector3.zero, m_Deck.holdOnDeck.InverseTransformPoint(transform.position), Vector3.zero, Vector3.zero, delegate {
			_domino.transform.SetParent (m_OnHandRoot);
            _domino.transform.localRotation = Quaternion.identity;

            MyClasses.MySoundManager.Instance.PlaySFX ("Sounds/sfx_pick_tile");
            if (m_ScrollRect != null) {
                m_ScrollRect.horizontalNormalizedPosition = 1.0f;
            }
		});
		_domino.transform.localScale = Vector3.one;
		_domino.name = data.GetName();

		_domino.owner = this;
		_domino.scrollRectContent = m_ScrollRect;

		return _domino;
	}

	/// <summary>
	/// Used when loading a saved hand: the tile goes straight under the hand root with no
	/// animation, sound or scrolling, and the spawn delay resets to zero.
	/// </summary>
	public virtual CDominoOnHand OnHandADominoFast(CDominoData data)
	{
		if (data == null) {
			return null;
		}

        CDominoOnHand _domino = CGameSetting.GetCache ("DOMINO_ON_HAND") as CDominoOnHand;
        if (_domino == null) {
            _domino = Instantiate<CDominoOnHand> (m_DominoPrefabs);
        }
        _domino.InitDomino ();

        _domino.Set (-1, data);

        _domino.gameObject.SetActive (true);
        _domino.transform.SetParent (m_OnHandRoot);
        _domino.transform.localPosition = Vector3.zero;
        _domino.transform.localRotation = Quaternion.identity;

        m_OnHandList.Add (_domino);
        m_DelaySpawnDomino = 0.0f;

        _domino.transform.localScale = Vector3.one;

        _domino.name = data.GetName();
        _domino.owner = this;
        _domino.scrollRectContent = m_ScrollRect;

        return _domino;
	}
		
	public virtual void DropDominoOnBoard(CDominoOnHand value)
	{
        // Every registered player receives each drop event, so this flag is cleared for all of
        // them before the ownership check.
        m_IsPlaying = false;

		// Only the owning player removes the tile from its list and schedules its end of turn.
		if (value.owner == null || value.owner != this) {
			return;
		}

		if (!m_OnHandList.Contains (value)) {
			return;
		}

		value.SetActive( false );
		m_OnHandList.Remove (value);
		m_OnHandList.TrimExcess();

		Invoke ("OnEndTurn", 1.0f);
	}

	public virtual void ShowAllDominoesOnHand()
	{
        Vector3 _position;
        CDominoOnHand _domino;

        for (int i = 0; i < m_OnHandList.Count; i++)
        {
            _domino = m_OnHandList[i];
            _position = _domino.GetLocalPosition();

            // Each tile starts i × 0.3 s after the previous one, so a four-tile hand finishes
            // starting at 0.9 s; the target is the world origin in board-local space.
            _domino.SetLocalTransformWith(i * 0.3f, _position, m_Board.transform.InverseTransformPoint(Vector3.zero), Vector3.zero, Vector3.zero, null);
        }
	}

	public virtual void FocusAllOnHand()
	{
		CDominoOnHand _domino = null;

		for (int i = 0; i < m_OnHandList.Count; i++) {
			_domino = m_OnHandList [i];
			_domino.SetFocus (true);
		}
	}

	public virtual void FocusDominoesOnHand()
	{
		CDominoOnHand _domino = null;

		for (int i = 0; i < m_OnHandList.Count; i++) {
			_domino = m_OnHandList [i];
			_domino.SetFocus ( m_Board.IsOnHandCanPlay(_domino) );
		}
	}

	/// <summary>
	/// Clears focus from every tile, then focuses only the tile returned by GetHighestDomino, or
	/// none when it returns null.
	/// </summary>
	public virtual void FocusHighestPointsOnHand()
	{
		CDominoOnHand _domino = null;

		for (int i = 0; i < m_OnHandList.Count; i++) {
			_domino = m_OnHandList [i];
			_domino.SetFocus ( false );
		}

		_domino = GetHighestDomino ();

		if (_domino != null) {
			_domino.SetFocus (true);
		}
	}

	public virtual void ReloadStyle()
	{
		CDominoOnHand _domino;
		Sprite _sprite = null;

		for (int i = 0; i < m_OnHandList.Count; i++) {
			_domino = m_OnHandList [i];
			// Re-reads each sprite from the deck by tile name, so the hand follows a style change
			// made in the deck.
			_sprite = m_Deck.FindDomino (_domino.value.GetName()).sprite;

			_domino.displayImg.sprite = _sprite;
			_domino.value.sprite = _sprite;
		}
	}

	public virtual void LoadAdditionObject(GameObject root, string displayRoot)
	{
		m_PassTurnObj = MyUtilities.FindObjectInAllLayers (root, "PassTurnObject");
		m_DisplayRootObj = MyUtilities.FindObjectInAllLayers (root, displayRoot);
	}

	/// <summary>
	/// Sums GetPoints over the hand; an empty hand gives 0.
	/// </summary>
	public virtual int GetPointsOnHand()
	{
		CDominoOnHand _domino;

		int _value = 0;

		for (int i = 0; i < m_OnHandList.Count; i++) {
			_domino = m_OnHandList [i];
			_value += _domino.GetPoints();
		}

		return _value;
	}

    public virtual CDominoOnHand GetHighestDomino()
    {
        CDominoOnHand _domino = null;
        // Starting at 0 means only tiles with a positive Rank can be chosen; if none has one, null
        // is returned, and on equal ranks the first tile is kept.
        int _value = 0;

        for (int i = 0; i < m_OnHandList.Count; i++)
        {
            CDominoOnHand _temp = m_OnHandList[i];
            if (_value < _temp.value.Rank())
            {
                _domino = _temp;
                _value = _temp.value.Rank();
            }
        }

        return _domino;
    }

    public virtual bool IsPlaying()
    {
        return (m_Host.CheckTurn (this) && m_IsPlaying);
    }

    /// <summary>
    /// Runs every LateUpdate: each tile is reset to full display scale, then shrunk to half when it
    /// lies beyond an end point of the scroll area.
    /// </summary>
    public virtual void OnScaleDominoBaseEndPoint()
    {
        if (m_ScrollRect == null) {
            return;
        }

        CDominoOnHand _domino = null;
        Vector3 _position = Vector3.zero;

        for (int i = 0; i < m_OnHandList.Count; i++)
        {
            _domino = m_OnHandList[i];

            _domino.SetScaleDisplayImage(1.0f, 0.75f);
            if (IsNearestEndPoint(_domino.transform.position))
            {
                _domino.SetScaleDisplayImage(0.5f, 0.5f);
            }  
        }
    }

    public virtual bool IsNearestEndPoint(Vector3 value)
    {
        if (m_OnHandEndPoint_1 == null) {
            return false;
        }

        if (m_OnHandEndPoint_2 == null) {
            return false;
        }

        if (m_OnHandList.Count <= m_FirstDominoesOnHand) {
            return false;
        }

        Vector3 _left = (value - m_OnHandEndPoint_1.transform.position);
        Vector3 _right = (value - m_OnHandEndPoint_2.transform.position);

        // A tile counts as outside when its world x is left of the first end point or right of the
        // second.
        return (_left.x < 0.0f || _right.x > 0.0f);
    }

    public bool IsEnableScrollrect()
    {
        return (m_OnHandList.Count > m_FirstDominoesOnHand + 1);
    }
	#endregion

	#region ISavableObject IMPLEMENTS
	/// <summary>
	/// Expects a List&lt;CDominoData&gt;; each sprite is refreshed from the deck by name before the
	/// tile is spawned, then every tile is focused.
	/// </summary>
	public void LoadFromObject(object value)
	{
		List<CDominoData> _data = value as List<CDominoData>;

		CDominoData _domino = null;

		for (int i = 0; i < _data.Count; i++) {
			_domino = _data [i];
			_domino.sprite = m_Deck.FindDomino (_domino.GetName()).sprite;

            OnHandADominoFast (_domino);
		}

		FocusAllOnHand();
	}

	public void LoadFromString(string value)
	{
		List<CDominoData> _data = JSON.Load (value).Make<List<CDominoData>> ();
		LoadFromObject (_data);
	}

	public object SaveToObject()
	{
		// The list holds the tiles' own value objects, in hand order.
		List<CDominoData> _dominoes = new List<CDominoData> ();
		for (int i = 0; i < m_OnHandList.Count; i++) {
			_dominoes.Add (m_OnHandList [i].value);
		}

		return _dominoes;
	}

	public string SaveToString()
	{
		return JSON.Dump (SaveToObject ());
	}
	#endregion
}
