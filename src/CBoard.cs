/*
 * Runs a dominoes board UI. It keeps the tiles laid on the board, lets a hand tile be dropped or
 * tapped onto a matching board tile, and links the new tile to that neighbour. After each
 * placement it turns end tiles as needed, then recentres and rescales the board so it fits.
 * Pointer handlers capture the tile being dragged and the board tiles that accept it. LateUpdate
 * redraws highlights and optional point previews every frame from that state. A drop sets
 * m_IsSetScale, which blocks further drops until the rescale coroutine clears it. InitBoard must
 * run after Awake and before play, because it relies on the objects Awake finds; ClearBoard resets
 * everything, and board state is saved and loaded through CBoardData with TinyJSON, with links
 * restored by tile name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TinyJSON;

[RequireComponent(typeof(CanvasRenderer))]
public class CBoard : MonoBehaviour, ISavableObject, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IDropHandler
{
	#region VAR

	[Header("Deck")]
	[SerializeField] protected CDeck m_Deck;

	/// <summary>
	/// Parent of every spawned board tile; InitBoard replaces it with the child named
	/// "RelativeBoard", and its local scale is what the rescale animation drives.
	/// </summary>
	[SerializeField] protected RectTransform m_BoardRoot;

	/// <summary>
	/// Width and height of the bounds measured by the last UpdateSizeBoard; saved and restored with
	/// the board.
	/// </summary>
	[SerializeField] protected Vector2 m_CurrentSize;
	/// <summary>
	/// Reset to zero by InitBoard and ClearBoard and carried through CBoardData together with
	/// m_SideNeedFit.
	/// </summary>
	[SerializeField] protected Vector2 m_FitSize;
	[SerializeField] protected int m_SideNeedFit;
	/// <summary>
	/// Awake finds these end-of-round objects by name, and the panel stays hidden until
	/// ShowLastDominoes.
	/// </summary>
	[SerializeField] protected GameObject m_LastDominoesPanel;
	[SerializeField] protected Text m_BotOnHandText;
	[SerializeField] protected Text m_PlayerOnHandText;
	[SerializeField] protected Text m_FinalScoreText;
	[SerializeField] protected Transform m_BotOnHandPanel;
	[SerializeField] protected Transform m_PlayerOnHandPanel;

	[Header("Dominoes")]
	[SerializeField] protected bool m_Use4Direction;
	[SerializeField] protected CSingleDomino m_SingleDominoPrefab;
	[SerializeField] protected CSingleDomino m_VerticalDominoPrefab;
	[SerializeField] protected CDoubleDomino m_DoubleDominoPrefab;
	[SerializeField] protected bool m_NeedDisplayPoints;
	/// <summary>
	/// Not serialized: Awake finds it by name and hides it, and GetPointDisplay clones it for each
	/// preview label.
	/// </summary>
	protected Text m_PointsDisplayPrefab;

	[Header("Board")]
	[SerializeField]  protected bool m_NeedFitBoard = true;
	/// <summary>
	/// Target square extent for the tiles; InitBoard overwrites the default from the root's size.
	/// </summary>
	[SerializeField]  protected Vector2 m_BoardSize = new Vector2(800, 800);
	/// <summary>
	/// Tiles in the order they were spawned; each tile's index here is the id passed to Set and the
	/// slot it uses in m_Centers.
	/// </summary>
	[SerializeField] protected List<CSingleDomino> m_PlayingDominoes = new List<CSingleDomino>();

	/// <summary>
	/// Pool of preview labels; in this class labels are only added and hidden, never removed.
	/// </summary>
	protected List<Text> m_PointsDisplayList = new List<Text>();
	/// <summary>
	/// Target local positions, one slot per tile index, filled by UpdateSizeBoard; its fixed length
	/// of 28 caps how many tiles the board can hold.
	/// </summary>
	protected Vector3[] m_Centers = new Vector3[28];
	/// <summary>
	/// Space in units subtracted from the board size in InitBoard.
	/// </summary>
	protected float m_DominoOffset = 220;

	[Header("Events")]
	public UnityEventDominoOnBoard OnDominoOnBoard;
	protected RectTransform m_Rect;
	protected CBoardData m_Data;
	protected CUIGroupDomino m_Group;
	/// <summary>
	/// Hand tile dragged over the board that can legally be played; set on pointer enter, cleared
	/// on exit, on a successful drop and by ClearBoard.
	/// </summary>
	[SerializeField] protected CDominoOnHand  m_DominoSelected;
	/// <summary>
	/// World position of the dragged object, refreshed each LateUpdate and used as the drop point.
	/// </summary>
	protected Vector3 m_DominoSpotSelected;
	/// <summary>
	/// Reused buffer of board tiles that accept the current hand tile; OnPointerEnter replaces it
	/// with a new list, and the other methods refill it in place.
	/// </summary>
	[SerializeField] protected List<CSingleDomino> m_OnEnterAvailableDominoes = new List<CSingleDomino>();

	/// <summary>
	/// True once the pointer enters the board; cleared by OnDrop and ClearBoard, and read by Update
	/// to treat a mouse release as a drop.
	/// </summary>
	protected bool m_OnDominoEnter;
	/// <summary>
	/// True after a spinner double is spawned, so later doubles get the vertical prefab; it also
	/// selects the spinner rule in CalculateFitBoardAllFives.
	/// </summary>
	protected bool m_IsSpinner;
	/// <summary>
	/// True while a placement's rescale animation runs; the drop-point overload of OnDropDominoWith
	/// returns early while it is set, and HandleSetScaleWith clears it at the end.
	/// </summary>
	protected bool m_IsSetScale;

	/// <summary>
	/// One cached yield object, so each coroutine step waits for the next physics tick without
	/// allocating.
	/// </summary>
	protected WaitForFixedUpdate m_WaitTo = new WaitForFixedUpdate();

	#endregion

	#region PROPERTIES


	public CDeck deck
	{
		get { return m_Deck; }
		set { m_Deck = value; }
	}

	public bool needFitBoard
	{
		get { return m_NeedFitBoard; }
		set  { m_NeedFitBoard = value; }
	}

	public RectTransform boardRoot
	{
		get { return m_BoardRoot; }
	}

	public Vector2 boardSize
	{
		// Returns a new vector, so callers cannot change the stored size through it.
		get { return new Vector2(m_BoardSize.x, m_BoardSize.y); }
	}

	public bool use4Direction
	{
		get { return m_Use4Direction; }
		set { m_Use4Direction = value; }
	}

	public List<CSingleDomino> playingDominoes
	{
		get { return m_PlayingDominoes; }
		protected set { m_PlayingDominoes = value; }
	}

	public bool needDisplayPoints
	{
		get { return m_NeedDisplayPoints; }
		set {m_NeedDisplayPoints = value; }
	}

	#endregion

	#region UNITYMETHODS

	/// <summary>
	/// Looks up the board's end-of-round UI and the point label template by object name. It also
	/// finds the scene's CUIGroupDomino, whose activeObject and selectObject carry the hand tile
	/// being dragged or tapped.
	/// </summary>
	protected virtual void Awake ()
	{
		m_Rect = GetComponent<RectTransform> ();

		m_PointsDisplayPrefab = MyClasses.MyUtilities.FindObjectInAllLayers(gameObject, "PointsDisplayPrefab").GetComponent<Text>();
		m_PointsDisplayPrefab.gameObject.SetActive(false);

		m_LastDominoesPanel = MyClasses.MyUtilities.FindObjectInAllLayers(gameObject, "LastDominoesPanel");
		m_PlayerOnHandText = MyClasses.MyUtilities.FindObjectInAllLayers(gameObject, "PlayerOnHandText").GetComponent<Text>();
		m_BotOnHandText = MyClasses.MyUtilities.FindObjectInAllLayers(gameObject, "BotOnHandText").GetComponent<Text>();
		m_FinalScoreText = MyClasses.MyUtilities.FindObjectInAllLayers(gameObject, "FinalScoreText").GetComponent<Text>();
		m_PlayerOnHandPanel = MyClasses.MyUtilities.FindObjectInAllLayers(gameObject, "PlayerOnHandPanel").transform;
		m_BotOnHandPanel = MyClasses.MyUtilities.FindObjectInAllLayers(gameObject, "BotOnHandPanel").transform;
		m_LastDominoesPanel.gameObject.SetActive(false);

		m_Group = FindObjectOfType<CUIGroupDomino> ();

	}

	/// <summary>
	/// A mouse release while the pointer is flagged over the board counts as a drop, even if no
	/// drop event arrives; OnDrop never reads its event data, so null is accepted. If both fire,
	/// the second call finds the selection already cleared.
	/// </summary>
	protected virtual void Update()
	{
		if (Input.GetMouseButtonUp(0) && m_OnDominoEnter)
		{
			OnDrop(null);
		}
	}

	/// <summary>
	/// Runs after every Update so the highlights follow this frame's drag position.
	/// </summary>
	protected virtual void LateUpdate ()
	{
		UpdateDominoEffectOnBoard();
	}

	#endregion

	#region EVENT POINTER

	/// <summary>
	/// The enter flag is set even when nothing is being dragged. A hand tile only becomes the drop
	/// candidate when its owner is on turn and it fits some board tile. In that case its drag
	/// position and the matching board tiles are captured. All highlights are then cleared, and
	/// LateUpdate repaints them.
	/// </summary>
	public void OnPointerEnter (PointerEventData eventData)
	{
		m_OnDominoEnter = true;
		if (m_Group == null || m_Group.activeObject == null)
		{
			return;
		}
		EnablePointsDisplay(false);
		var onHand = m_Group.activeObject.GetComponent<CDominoOnHand>(); 
		if (onHand != null && onHand.owner != null && onHand.owner.IsPlaying() && IsOnHandCanPlay(onHand))
		{
			m_DominoSelected = onHand;
			m_DominoSpotSelected = m_DominoSelected.dragObject.position;
			m_OnEnterAvailableDominoes = GetAvailableDomino(onHand.value);

			if (m_NeedDisplayPoints)
			{
				OnCalculatePoints(onHand);
			}
		}

		for (int i = 0; i < m_PlayingDominoes.Count; i++)
		{
			m_PlayingDominoes[i].SetHighlight(false);
			m_PlayingDominoes[i].SetOtherHighlight(false);
		}
	}

	/// <summary>
	/// Writes a predicted score above each board tile that can take the hand tile. The score is the
	/// sum of the free ends, plus the hand tile's points, minus what covering that end removes,
	/// plus a bonus when the board holds only a double. Callers hide all labels first, so only
	/// labels for current matches are shown.
	/// </summary>
	protected virtual void OnCalculatePoints(CDominoOnHand dominoOnHand)
	{
		if (dominoOnHand == null)
		{
			return;
		}
		int count = GetAvailableDominoNonAlloc(dominoOnHand.value, ref m_OnEnterAvailableDominoes);
		if (count > 0)
		{
			var array = m_OnEnterAvailableDominoes;
			int freePoints = GetPointsWithFree();
			// A double counts one and a half times its points with integer division: GetPoints 6
			// gives 6 + 3 = 9, and 5 gives 5 + 2 = 7.
			int handPoints = dominoOnHand.isDouble() ? dominoOnHand.GetPoints() + dominoOnHand.GetPoints()/2 : dominoOnHand.GetPoints();
			for (int i = 0; i < array.Count; i++)
			{
				Text display = GetPointDisplay(i);
				int pointsConnect = 0;
				// Covering a free end removes its connect points twice, or three times for a
				// double: connect points 4 subtract 8 from a free single, 12 from a free double,
				// and 4 from a tile that is not free.
				if (array[i].IsFree())
				{
					pointsConnect = array[i].isDouble() ? array[i].GetConnectPointsWith(dominoOnHand.value)*3 : array[i].GetConnectPointsWith(dominoOnHand.value)*2;
				}
				else
				{
					pointsConnect = array[i].GetConnectPointsWith(dominoOnHand.value);
				}
				// Only when the board holds one tile and it is a double, twice its connect points
				// are added back.
				int points = array[i].isDouble() && m_PlayingDominoes.Count == 1 ? array[i].GetConnectPointsWith(dominoOnHand.value)*2 : 0;
				display.text = (freePoints + handPoints - pointsConnect + points).ToString();
				// Labels are children of this transform, so the target's world position is
				// converted into this transform's space and lifted 25 units.
				Vector3 pos = transform.InverseTransformPoint(array[i].transform.position);
				display.transform.localPosition = pos + Vector3.up*25;
			}
		}
	}

	public void OnPointerExit (PointerEventData eventData)
	{
		m_DominoSelected = null;
		EnablePointsDisplay(false);
	}

	/// <summary>
	/// Tap-to-place: the tapped tile is laid against the matching board tile nearest the tap. This
	/// path calls the three-argument overload directly, so the m_IsSetScale gate does not apply. On
	/// an empty board, available is empty, GetNearestDomino returns null, and the tile is spawned
	/// unlinked.
	/// </summary>
	public void OnPointerClick (PointerEventData eventData)
	{
		if (m_Group == null || m_Group.selectObject == null)
		{
			return;
		}
		List<CSingleDomino> available = GetAvailableDomino(m_Group.selectObject.value);
		Vector2 pos = Vector2.zero;
		CDominoOnHand onHand = m_Group.selectObject as CDominoOnHand;
		// As on entering the board, only a tile of the player on turn that fits a free end is laid.
		if (onHand == null || onHand.owner == null || !onHand.owner.IsPlaying() || !IsOnHandCanPlay(onHand))
		{
			return;
		}
		// Converts the tap into m_BoardRoot local space, the space the tiles are positioned in, so
		// the nearest-tile test compares like with like.
		if (RectTransformUtility.ScreenPointToLocalPointInRectangle(m_BoardRoot, eventData.position, Camera.main, out pos))
		{
			CSingleDomino onBoard = GetNearestDomino(available, pos);
			// The tile spawns at the hand tile's world position; the tap only chooses which board
			// tile it joins.
			OnDropDominoWith(onHand, onBoard, onHand.transform.position);
			for (int i = 0; i < m_PlayingDominoes.Count; i++)
			{
				m_PlayingDominoes[i].SetHighlight(false);
				m_PlayingDominoes[i].SetOtherHighlight(false);
			}
		}
	}

	/// <summary>
	/// Places the candidate only if its owner is still on turn; otherwise the candidate is kept.
	/// Highlights on the matching tiles are cleared either way.
	/// </summary>
	public void OnDrop (PointerEventData eventData)
	{
		if (m_DominoSelected == null)
		{
			return;
		}
		if (m_DominoSelected.owner != null && m_DominoSelected.owner.IsPlaying())
		{
			// The drop point is the drag position last captured in LateUpdate.
			OnDropDominoWith(m_DominoSelected, m_DominoSpotSelected);
			m_DominoSelected = null;
		}
		if (m_OnEnterAvailableDominoes != null && m_OnEnterAvailableDominoes.Count > 0)
		{
			for (int i = 0; i < m_OnEnterAvailableDominoes.Count; i++)
			{
				m_OnEnterAvailableDominoes[i].SetHighlight(false);
				m_OnEnterAvailableDominoes[i].SetOtherHighlight(false);
			}
		}
		m_OnDominoEnter = false;
	}

	/// <summary>
	/// Repaints board highlights in three passes. The first covers a dragged or tapped tile: while
	/// dragging over the board with several matches, the match nearest the drag point gets the main
	/// highlight and the others the secondary one. A single match, or a tile that is not being
	/// dragged, gets only secondary highlights. The second pass repaints matches for a tapped tile
	/// with no drag, and the third rebuilds the point labels.
	/// </summary>
	private void UpdateDominoEffectOnBoard()
	{
		if (m_DominoSelected != null || (m_Group != null && m_Group.selectObject != null))
		{
			CDominoOnHand on = m_DominoSelected != null ? m_DominoSelected : m_Group.selectObject as CDominoOnHand;
			// Keeps the drop point current so OnDrop places the tile where it was released.
			m_DominoSpotSelected = on.dragObject.position;
			int count = GetAvailableDominoNonAlloc(on.value, ref m_OnEnterAvailableDominoes);
			if (count > 0)
			{
				// Tiles are children of m_BoardRoot, so the drag point is brought into that space
				// before measuring distances.
				CSingleDomino nearDomino = GetNearestDomino(m_OnEnterAvailableDominoes, m_BoardRoot.InverseTransformPoint(m_DominoSpotSelected));
				for (int i = 0; i < m_PlayingDominoes.Count; i++)
				{
					m_PlayingDominoes[i].SetHighlight(false);
					m_PlayingDominoes[i].SetOtherHighlight(false);
				}
				if (on.dState == CDominoOnHand.EDominoState.DRAG && m_OnDominoEnter)
				{
					for (int i = 0; i < count; i++)
					{
						if (count == 1)
						{
							m_OnEnterAvailableDominoes[i].SetOtherHighlight(true);
						}
						else
						{
							bool isNear = m_OnEnterAvailableDominoes[i] == nearDomino;
							if (isNear)
							{
								m_OnEnterAvailableDominoes[i].SetHighlight(true);
							}
							else
							{
								m_OnEnterAvailableDominoes[i].SetOtherHighlight(true);
							}
						}
					}
				}
				else
				{
					for (int i = 0; i < m_OnEnterAvailableDominoes.Count; i++)
					{
						m_OnEnterAvailableDominoes[i].SetOtherHighlight(true);
					}
				}
			}
		}

		if (m_Group != null && m_Group.activeObject == null && m_Group.selectObject != null)
		{
			for (int i = 0; i < m_PlayingDominoes.Count; i++)
			{
				m_PlayingDominoes[i].SetHighlight(false);
				m_PlayingDominoes[i].SetOtherHighlight(false);
			}
			int count = GetAvailableDominoNonAlloc(m_Group.selectObject.value, ref m_OnEnterAvailableDominoes);
			for (int i = 0; i < count; i++)
			{
				m_OnEnterAvailableDominoes[i].SetOtherHighlight(true);
			}
		}

		if (m_NeedDisplayPoints && m_Group != null && m_Group.selectObject != null)
		{
			EnablePointsDisplay(false);
			OnCalculatePoints(m_Group.selectObject as CDominoOnHand);
		}

	}

	#endregion

	#region METHODS

	/// <summary>
	/// Must run after Awake, since it uses m_Rect, m_LastDominoesPanel and m_Group. The board size
	/// is square: the larger root dimension minus the margin, minus the offset of 220. For example,
	/// a root of 1000×900 with a margin of 40 gives max(960, 860) − 220 = 740, so m_BoardSize is
	/// (740, 740).
	/// </summary>
	public virtual void InitBoard ()
	{
		m_BoardRoot = transform.Find("RelativeBoard").GetComponent<RectTransform> ();
		m_BoardRoot.localScale = Vector3.one;

		m_PlayingDominoes = new List<CSingleDomino> ();
		RectTransform rect = m_BoardRoot.GetComponent<RectTransform> ();
		// The margin is the larger of this rect's left offsetMin.x and right offsetMax.x.
		float margin = Mathf.Max (m_Rect.offsetMin.x, m_Rect.offsetMax.x);
		m_BoardSize.x = Mathf.Max (rect.sizeDelta.x - margin, rect.sizeDelta.y - margin) - m_DominoOffset;
		m_BoardSize.y = m_BoardSize.x;


		m_FitSize = Vector2.zero;
		m_SideNeedFit = 0;

		// Prefabs for the three tile shapes used by SpawnDominoOnBoard.
		m_SingleDominoPrefab = Resources.Load<CSingleDomino> ("Dominoes/DominoSingle");
		m_VerticalDominoPrefab = Resources.Load<CSingleDomino> ("Dominoes/DominoSingleVertical");
		m_DoubleDominoPrefab = Resources.Load<CDoubleDomino> ("Dominoes/DominoDouble");
		m_LastDominoesPanel.gameObject.SetActive(false);

		m_IsSpinner = false;
		m_Group.activeObject = null;
		m_Group.selectObject = null;
	}

	public virtual void ClearBoard ()
	{
		// Cancels pending Invoke calls and halts any rescale coroutine that would otherwise keep
		// moving tiles about to be destroyed.
		CancelInvoke ();
		StopAllCoroutines ();
		// The stopped rescale can no longer clear this, so drops would stay blocked.
		m_IsSetScale = false;
		m_BoardRoot.localScale = Vector3.one;

		// DestroyImmediate detaches the first child at once, so the loop ends when the root is empty.
		while (m_BoardRoot.childCount > 0)
		{
			DestroyImmediate(m_BoardRoot.GetChild(0).gameObject);
		}
		m_PlayingDominoes.Clear();
		m_PlayingDominoes.TrimExcess();
		// A fresh centre array, so no target from the last round is reused.
		m_Centers = new Vector3[28];
		m_FitSize = Vector2.zero;
		m_SideNeedFit = 0;
		EnablePointsDisplay(false);

		m_LastDominoesPanel.gameObject.SetActive(false);
		// Also removes the hand tiles moved into the end-of-round panels by ShowLastDominoes.
		while (m_PlayerOnHandPanel.childCount > 0)
		{
			DestroyImmediate(m_PlayerOnHandPanel.GetChild(0).gameObject);
		}
		while (m_BotOnHandPanel.childCount > 0)
		{
			DestroyImmediate(m_BotOnHandPanel.GetChild(0).gameObject);
		}

		m_DominoSelected = null;
		if (m_OnEnterAvailableDominoes != null)
		{
			m_OnEnterAvailableDominoes.Clear();
			m_OnEnterAvailableDominoes.TrimExcess();
		}
		m_IsSpinner = false;
		m_OnDominoEnter = false;
		m_Group.activeObject = null;
		m_Group.selectObject = null;
	}

	public CSingleDomino SpawnDominoOnBoard (CDominoOnHand domino, Vector3 position, Vector3 rotate)
	{
		return SpawnDominoOnBoard(domino.value, position, rotate);
	}

	/// <summary>
	/// Picks the prefab from the tile data. A non-double uses the single prefab. The first double,
	/// when use4Direction is set and no spinner exists yet, uses the double prefab and is marked as
	/// spinner in both its data and the spawned tile. Any other double uses the vertical prefab.
	/// </summary>
	public CSingleDomino SpawnDominoOnBoard (CDominoData data, Vector3 position, Vector3 rotate)
	{
		CSingleDomino dominoSpawn = null;

		if (data.isSingle())
		{
			dominoSpawn = Instantiate(m_SingleDominoPrefab);
		}
		else if(use4Direction && !m_IsSpinner)
		{
			dominoSpawn = Instantiate(m_DoubleDominoPrefab);
			dominoSpawn.value.isPinner = true;
			data.isPinner = true;
			m_IsSpinner = true;
		}
		else
		{
			dominoSpawn = Instantiate(m_VerticalDominoPrefab);
		}

		// The id is the count before adding, so it equals the tile's index in m_PlayingDominoes
		// and its m_Centers slot.
		dominoSpawn.Set(m_PlayingDominoes.Count, data);
		dominoSpawn.gameObject.SetActive(true);
		dominoSpawn.transform.SetParent(m_BoardRoot);
		dominoSpawn.SetLocalPosition(position);
		dominoSpawn.SetRotationV3(rotate);
		// Parenting keeps the world transform, so local position, rotation and scale are set
		// afterwards to put the tile in board space at scale 1.
		dominoSpawn.transform.localScale = Vector3.one;
		dominoSpawn.name = data.GetName();
		m_PlayingDominoes.Add(dominoSpawn);

		return dominoSpawn;
	}

	/// <summary>
	/// Chooses which board tile the dropped tile joins. An empty board accepts it unlinked. A board
	/// with one tile accepts it only if that tile connects. A larger board accepts it against the
	/// matching tile nearest the drop point, and rejects it when there is no match. The lock is set
	/// before placing and cleared by HandleSetScaleWith.
	/// </summary>
	public virtual void OnDropDominoWith (CDominoOnHand dominoOnHand, Vector3 eventPosition)
	{
		if (m_IsSetScale)
		{
			return;
		}
		EnablePointsDisplay(false);
		bool needWithAnchor = m_PlayingDominoes.Count == 0;
		Vector3 eventSpawn = m_BoardRoot.InverseTransformPoint (eventPosition);
		List<CSingleDomino> list = null; 
		CSingleDomino swapDomino = null;
		if (m_PlayingDominoes.Count == 1)
		{
			// With one tile, the count-zero test is already false, so this result alone decides
			// whether the tile can be placed.
			needWithAnchor = needWithAnchor || m_PlayingDominoes [0].IsCanConnect (dominoOnHand.value);
			swapDomino = m_PlayingDominoes[0];
		}
		else
		{
			if (m_PlayingDominoes.Count > 1)
			{
				list = GetAvailableDomino(dominoOnHand.value);
				swapDomino = GetNearestDomino (list, eventSpawn);
				needWithAnchor = list.Count > 0 && swapDomino != null;
			}
		}
		if (needWithAnchor)
		{
			m_IsSetScale = true;
			OnDropDominoWith(dominoOnHand, swapDomino, eventPosition);
		}
	}

	/// <summary>
	/// Spawns the tile at the drop point, hides the hand tile and links the two tiles by shape. The
	/// fitting pass runs from the callback given to ConnectWithAnchor. The event and sound follow,
	/// and the group selection is cleared so LateUpdate stops highlighting.
	/// </summary>
	public virtual void OnDropDominoWith (CDominoOnHand dominoOnHand, CSingleDomino dominoOnBoard, Vector3 position)
	{
		Vector3 eventSpawn = m_BoardRoot.InverseTransformPoint (position);
		CSingleDomino dominoSpawn = SpawnDominoOnBoard (dominoOnHand, eventSpawn, Vector3.zero);
		dominoOnHand.SetActive (false);
		if (dominoOnBoard != null)
		{
			if (dominoOnBoard.isSingle ())
			{
				SetUpSingleDomino (dominoSpawn, dominoOnBoard);
			} 
			else if (dominoOnBoard.isDouble ())
			{
				SetUpDoubleDomino (dominoSpawn, dominoOnBoard);
			}
		}
		dominoSpawn.ConnectWithAnchor (() => {
			CalculateFitBoard();
		});

		if (OnDominoOnBoard != null)
		{
			OnDominoOnBoard.Invoke (dominoOnHand);
		}
		MyClasses.MySoundManager.Instance.PlaySFX ("Sounds/sfx_tile");
		m_Group.activeObject = null;
		m_Group.selectObject = null;
	}

	/// <summary>
	/// Links on the first pair of equal pip values, checked as up-up, up-down, down-up, then
	/// down-down. For example, new 2|5 against board 5|6: 2≠5, 2≠6, then 5=5, so the new tile's
	/// downConnect and the board tile's upConnect point at each other.
	/// </summary>
	public void SetUpSingleDomino (CSingleDomino domino, CSingleDomino goodDomino)
	{
		if (domino.value.upValue == goodDomino.value.upValue)
		{
			domino.upConnect = goodDomino;
			goodDomino.upConnect = domino;
		}
		else if (domino.value.upValue == goodDomino.value.downValue)
		{
			domino.upConnect = goodDomino;
			goodDomino.downConnect = domino;
		}
		else if (domino.value.downValue == goodDomino.value.upValue)
		{
			domino.downConnect = goodDomino;
			goodDomino.upConnect = domino;
		}
		else if (domino.value.downValue == goodDomino.value.downValue)
		{
			domino.downConnect = goodDomino;
			goodDomino.downConnect = domino;
		}
	}

	/// <summary>
	/// A double is compared by its upValue only. Its up side is filled first, then its down side.
	/// If it has both leftPoint and rightPoint and IsDuplicateConnect is false for the new tile, a
	/// second pass also tries left, then right. For example, spinner 4|4 with up taken and new 4|1
	/// sets new.upConnect and spinner.downConnect.
	/// </summary>
	public void SetUpDoubleDomino (CSingleDomino domino, CSingleDomino goodDomino)
	{
		if (goodDomino.upConnect == null && domino.value.upValue == goodDomino.value.upValue)
		{
			domino.upConnect = goodDomino;
			goodDomino.upConnect = domino;
		}
		else if (goodDomino.upConnect == null && domino.value.downValue == goodDomino.value.upValue)
		{
			domino.downConnect = goodDomino;
			goodDomino.upConnect = domino;
		}
		else if (goodDomino.downConnect == null && domino.value.upValue == goodDomino.value.upValue)
		{
			domino.upConnect = goodDomino;
			goodDomino.downConnect = domino;
		}
		else if (goodDomino.downConnect == null && domino.value.downValue == goodDomino.value.upValue)
		{
			domino.downConnect = goodDomino;
			goodDomino.downConnect = domino;
		}

		if (goodDomino.leftPoint == null || goodDomino.rightPoint == null || goodDomino.IsDuplicateConnect(domino))
		{
			return;
		}

		if (goodDomino.leftConnect == null && domino.value.upValue == goodDomino.value.upValue)
		{
			domino.upConnect = goodDomino;
			goodDomino.leftConnect = domino;
		}
		else if (goodDomino.leftConnect == null && domino.value.downValue == goodDomino.value.upValue)
		{
			domino.downConnect = goodDomino;
			goodDomino.leftConnect = domino;
		}
		else if (goodDomino.rightConnect == null && domino.value.upValue == goodDomino.value.upValue)
		{
			domino.upConnect = goodDomino;
			goodDomino.rightConnect = domino;
		}
		else if (goodDomino.rightConnect == null && domino.value.downValue == goodDomino.value.upValue)
		{
			domino.downConnect = goodDomino;
			goodDomino.rightConnect = domino;
		}
	}
		
	/// <summary>
	/// Runs after each placement has connected: turns end tiles by the chosen rule, then recentres
	/// and rescales using the tile bounds.
	/// </summary>
	public virtual void CalculateFitBoard ()
	{
		if (!m_NeedFitBoard)
		{
			CalculateFitBoardAllFives();
		}
		else
		{
			CalculateFitBoardDrawAndBlock();
		}
		UpdateSizeBoard (Vector3.zero, GetBound (), null);
	}

	/// <summary>
	/// For each free tile that is not the spinner and whose CountToRootAllCorners is 0, the tile
	/// turns once its count exceeds 4, that is from the fifth onward. The count is CountToSpinner
	/// when a spinner exists, and CountToSpinnerOrRoot otherwise.
	/// </summary>
	protected virtual void CalculateFitBoardAllFives()
	{
		var array = GetFreeDominoes();
		for (int i = 0; i < array.Count; i++)
		{
			if (!array[i].IsPinner())
			{
				int freeToRoot = array[i].CountToRootAllCorners();
				if (freeToRoot == 0)
				{
					if (m_IsSpinner)
					{
						if (array[i].CountToSpinner() > 4)
						{
							array[i].RotateWithAnchor();
						}
					}
					else if (array[i].CountToSpinnerOrRoot() > 4)
					{
						array[i].RotateWithAnchor();
					}
				}
			}
		}
	}


	/// <summary>
	/// Turns a free end when CountToRoot is at least 4 with no corners, or above 7 with one corner.
	/// For example, 4 with 0 corners turns, 7 with 1 corner does not, and 8 with 1 corner does.
	/// </summary>
	protected virtual void CalculateFitBoardDrawAndBlock()
	{
		var array = GetFreeDominoes();
		for (int i = 0; i < array.Count; i++)
		{
			int freeToRoot = array[i].CountToRoot();
			int cornerToRoot = array[i].CountToRootAllCorners();
			if (freeToRoot >= 4 && cornerToRoot == 0)
			{
				array[i].RotateWithAnchor();
			}
			else if (freeToRoot > 7 && cornerToRoot == 1)
			{
				array[i].RotateWithAnchor();
			}
		}
	}

	/// <summary>
	/// Bounds are (minX, minY, maxX, maxY). Each tile's target is its position minus the bounds
	/// centre, which puts the layout's centre at the root origin. A shift under 0.1 units is
	/// skipped. The scale shrinks only when the layout exceeds the board. For example, bounds
	/// (-300, -100, 500, 200) give centre (100, 50) and size 800×300; with a board of 740 the scale
	/// becomes 740/800 = 0.925.
	/// </summary>
	public virtual void UpdateSizeBoard (Vector3 position, Vector4 bounds, Action callback)
	{
		m_BoardRoot.transform.localPosition = position;
		Vector3 moveSpace = new Vector2 ((bounds.x + bounds.z)/2f , (bounds.y + bounds.w)/2f);
		CDomino domino = null;
		if ((Vector3.zero - moveSpace).magnitude > 0.1f)
		{
			for (int i = 0; i < m_PlayingDominoes.Count; i++)
			{
				domino = m_PlayingDominoes[i];
				m_Centers[i] = domino.GetLocalPosition() - moveSpace;
			}
		}
		else
		{
			for (int i = 0; i < m_PlayingDominoes.Count; i++)
			{
				domino = m_PlayingDominoes[i];
				m_Centers[i] = domino.GetLocalPosition();
			}
		}

		// GetBound keeps min at or below 0 and max at or above 0, so adding absolute values gives
		// the true width and height.
		float currSizeX = Mathf.Abs (bounds.x) + Mathf.Abs (bounds.z);
		float currSizeY = Mathf.Abs (bounds.y) + Mathf.Abs (bounds.w);
		float currMax = Mathf.Max(currSizeX, currSizeY);
		m_CurrentSize = new Vector2 (currSizeX, currSizeY);
		Vector3 scale = m_BoardRoot.localScale;
		// Otherwise the current scale is kept, so this method never enlarges the board.
		if ( currSizeX > m_BoardSize.x || currSizeY > m_BoardSize.y)
		{
			scale.x = m_BoardSize.x/currMax;
			scale.y = scale.x;
			scale.z = scale.x;
		}
		SetLocalScaleWith(m_Centers, m_BoardRoot.localScale, scale, new Vector2(currMax, currMax), callback);
	}

	public virtual void SetScaleWith (Vector3[] centers, Vector3 start, Vector3 end, Vector2 size, Action callback)
	{
		// Every rescale lasts 0.3 seconds.
		StartCoroutine (HandleSetScaleWith (centers, start, end, size, 0.3f, callback));
	}

	public virtual void SetLocalScaleWith (Vector3[] centers, Vector3 start, Vector3 end , Vector2 size, Action callback)
	{
		SetScaleWith (centers, start, end, size, callback);
	}

	/// <summary>
	/// Advances once per physics tick. Each step lerps the root scale and moves every tile toward
	/// its target by the fraction of time elapsed, which eases the motion; with a 0.02 s fixed step
	/// that is roughly 15 steps. It then snaps the scale and positions, records positions for
	/// saving, waits one more tick, releases the drop lock and runs the callback.
	/// </summary>
	protected IEnumerator HandleSetScaleWith (Vector3[] centers, Vector3 start, Vector3 end, Vector2 size, float time, Action callback)
	{
		yield return m_WaitTo;

		float curTime = 0;
		Vector3 scale = start;
		float scaleTime = 0;
		m_BoardRoot.localScale = start;
		CSingleDomino domino = null;
		while (curTime < time)
		{
			scaleTime = curTime/time;
			scale = Vector3.Lerp(start, end, scaleTime);

			yield return m_WaitTo;

			curTime += Time.fixedDeltaTime;

			m_BoardRoot.localScale = scale;
			for (int i = 0; i < m_PlayingDominoes.Count; i++)
			{
				domino = m_PlayingDominoes[i];
				// Indexes centers by tile, so tiles spawned after the centres were computed would
				// fall outside the array's filled slots.
				domino.SetLocalPosition(Vector3.Lerp(domino.GetLocalPosition(), centers[i], scaleTime));
			}
		}
		m_BoardRoot.localScale = end;
		for (int i = 0; i < m_PlayingDominoes.Count; i++)
		{
			domino = m_PlayingDominoes[i];
			// Saved positions are written only here, so a save reflects the last completed
			// rescale.
			domino.value.position = Utilities.ToV3String(centers[i]);
			domino.SetLocalPosition(centers[i]);
		}

		yield return m_WaitTo;
		m_IsSetScale = false;
		if (callback != null)
		{
			callback ();
		}

	}

	/// <summary>
	/// Animates every board tile to the deck's hold point with a delay of index × 0.1 s: tile 0
	/// leaves at once and tile 3 after 0.3 s. Each completion adds to a shared counter, and the
	/// callback fires once the counter reaches the tile count. With no tiles, nothing animates and
	/// the callback is not called.
	/// </summary>
	public void MoveAllDominoesToDeckAnim (Action callback)
	{
		m_DominoSelected = null;
		CSingleDomino domino;
		Vector3 end = m_BoardRoot.InverseTransformPoint(m_Deck.holdOnDeck.position);
		int count = 0;
		for (int i = m_PlayingDominoes.Count - 1; i >= 0; i--)
		{
			domino = m_PlayingDominoes[i];
			domino.SetLocalTransformWith (i * 0.1f, domino.GetLocalPosition(), end, domino.GetRotationV3(), domino.GetRotationV3(), () => {
				count++;
				if (count >= m_PlayingDominoes.Count && callback != null)
				{
					callback();
				}
			});
		}
	}

	public virtual void HighlightFreeDominoes ()
	{
		CSingleDomino item = null;
		for (int i = 0; i < m_PlayingDominoes.Count; i++)
		{
			item = m_PlayingDominoes [i];
			if (item.IsFree ())
			{
				item.SetHighlightOneTimes (true);
			}
		} 
	}

	/// <summary>
	/// Re-fetches each tile's sprite from the deck by tile name, so a changed deck style applies to
	/// tiles already on the board.
	/// </summary>
	public virtual void ReloadStyle ()
	{
		CSingleDomino item = null;
		Sprite sprite = null;
		for (int i = 0; i < m_PlayingDominoes.Count; i++)
		{
			item = m_PlayingDominoes [i];
			sprite = m_Deck.FindDomino (item.value.GetName()).sprite;
			item.displayImg.sprite = sprite;
			item.value.sprite = sprite;
		} 
	}

	/// <summary>
	/// Compares squared distances in m_BoardRoot local space. On a tie the earlier tile wins, and
	/// an empty list returns null.
	/// </summary>
	public virtual CSingleDomino GetNearestDomino (List<CSingleDomino> array, Vector3 point)
	{
		float d = float.MaxValue;
		float temp = 0;
		CSingleDomino result = null;
		CSingleDomino o = null;
		for (int i = 0; i < array.Count; i++)
		{
			o = array[i];
			temp = (point - o.GetLocalPosition ()).sqrMagnitude;
			if (d > temp)
			{
				d = temp;
				result = o;
			}
		}
		return result;
	}

	/// <summary>
	/// An empty board accepts any tile; otherwise any board tile that connects is enough.
	/// </summary>
	public virtual bool IsOnHandCanPlay (CDominoOnHand onhand)
	{
		if (m_PlayingDominoes.Count == 0)
		{
			return true;
		}
		CSingleDomino item = null;
		for (int i = 0; i < m_PlayingDominoes.Count; i++)
		{
			item = m_PlayingDominoes[i];
			if (item.IsCanConnect(onhand.value))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Also reports the first connecting tile in spawn order; onBoard stays null for an empty board
	/// even though the result is true.
	/// </summary>
	public virtual bool IsOnHandCanPlay (CDominoOnHand onhand, out CSingleDomino onBoard)
	{
		onBoard = null;
		if (m_PlayingDominoes.Count == 0)
		{
			return true;
		}
		CSingleDomino item = null;
		for (int i = 0; i < m_PlayingDominoes.Count; i++)
		{
			item = m_PlayingDominoes[i];
			if (item.IsCanConnect(onhand.value))
			{
				onBoard = item;
				return true;
			}
		}
		return false;
	}

	public virtual void EnablePointsDisplay(bool value)
	{
		for (int i = 0; i < m_PointsDisplayList.Count; i++)
		{
			m_PointsDisplayList[i].gameObject.SetActive(value);
		}
	}

	/// <summary>
	/// Reuses the label at that index or creates one. New labels are children of this transform,
	/// not the board root, so the board's rescale does not shrink them.
	/// </summary>
	public virtual Text GetPointDisplay(int number)
	{
		if (number < m_PointsDisplayList.Count)
		{
			m_PointsDisplayList[number].gameObject.SetActive(true);
			return m_PointsDisplayList[number];
		}
		var text = Instantiate(m_PointsDisplayPrefab);
		text.transform.SetParent(transform);
		text.transform.localPosition = Vector3.zero;
		text.transform.localScale = Vector3.one;
		text.transform.localRotation= Quaternion.identity;
		text.gameObject.SetActive(true);
		m_PointsDisplayList.Add(text);
		return text;
	}

	/// <summary>
	/// Moves both hands' tiles into the end-of-round panels and resets their local transforms, so
	/// the panels place them.
	/// </summary>
	public void ShowLastDominoes(string player, string bot, string finalScore, List<CDominoOnHand> playerOnHands, List<CDominoOnHand> botOnHands)
	{
		m_LastDominoesPanel.SetActive(true);
		m_PlayerOnHandText.text = player;
		m_BotOnHandText.text = bot;
		m_FinalScoreText.text = finalScore;
		for (int i = 0; i < playerOnHands.Count; i++)
		{
			playerOnHands[i].Refresh();
			playerOnHands[i].transform.SetParent(m_PlayerOnHandPanel);
			playerOnHands[i].transform.localPosition  = Vector3.zero;
			playerOnHands[i].transform.localRotation  = Quaternion.identity;
			playerOnHands[i].transform.localScale  = Vector3.one;
		}
		for (int i = 0; i < botOnHands.Count; i++)
		{
			botOnHands[i].Refresh();
			botOnHands[i].transform.SetParent(m_BotOnHandPanel);
			botOnHands[i].transform.localPosition  = Vector3.zero;
			botOnHands[i].transform.localRotation  = Quaternion.identity;
			botOnHands[i].transform.localScale  = Vector3.one;
		}
	}

	/// <summary>
	/// Matches the GameObject name, which SpawnDominoOnBoard sets from the tile data, and returns
	/// the first match in spawn order. Loading uses this to rebuild links.
	/// </summary>
	public virtual CSingleDomino FindDomino (string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return null;
		}
		CSingleDomino item = null;
		for (int i = 0; i < m_PlayingDominoes.Count; i++)
		{
			item = m_PlayingDominoes [i];
			if (item.value == null)
			{
				continue;
			}
			if (item.name.Equals (name))
			{
				return item;
			}
		}
		return null;
	}

	/// <summary>
	/// Sums GetPointsBaseConnect over free tiles only; this is the base score that
	/// OnCalculatePoints adjusts per target.
	/// </summary>
	public virtual int GetPointsWithFree ()
	{
		int points = 0;
		CSingleDomino item = null;
		for (int i = 0; i < m_PlayingDominoes.Count; i++)
		{
			item = m_PlayingDominoes [i];
			if (item.IsFree ())
			{
				points += item.GetPointsBaseConnect();
			}
		}
		return points;
	}

	public virtual List<CSingleDomino> GetFreeDominoes ()
	{
		var list = new List<CSingleDomino>();
		CSingleDomino item = null;
		for (int i = 0; i < m_PlayingDominoes.Count; i++)
		{
			item = m_PlayingDominoes [i];
			if (item.IsFree ())
			{
				list.Add(item);
			}
		}
		return list;
	}

	public virtual List<CSingleDomino> GetAvailableDomino (CDominoData value)
	{
		List<CSingleDomino> results = new List<CSingleDomino>();
		CSingleDomino item = null;
		for (int i = 0; i < m_PlayingDominoes.Count; i++)
		{
			item = m_PlayingDominoes[i];
			if (item.IsCanConnect(value))
			{
				results.Add(item);
			}
		}
		return results;
	}

	/// <summary>
	/// Refills the caller's list in place and returns how many tiles match, so the list the pointer
	/// handlers keep can be reused every frame.
	/// </summary>
	public virtual int GetAvailableDominoNonAlloc (CDominoData value, ref List<CSingleDomino> results)
	{
		results.Clear();
		results.TrimExcess();
		CSingleDomino item = null;
		for (int i = 0; i < m_PlayingDominoes.Count; i++)
		{
			item = m_PlayingDominoes[i];
			if (item.IsCanConnect(value))
			{
				results.Add(item);
			}
		}
		return results.Count;
	}

	public virtual int GetAllPointsOnBoard ()
	{
		CSingleDomino item = null;
		int points = 0;
		for (int i =0; i < m_PlayingDominoes.Count; i++)
		{
			item = m_PlayingDominoes[i];
			points += item.GetPoints();
		}
		return points;
	}

	/// <summary>
	/// The running min and max start at 0, so the origin always lies inside the bounds, and an
	/// empty board gives all zeros. For example, a tile at (100, 0) sized 60×120 gives x from 0 to
	/// 130 and y from −60 to 60.
	/// </summary>
	public virtual Vector4 GetBound ()
	{
		float minX = 0;
		float maxX = 0;
		float minY = 0;
		float maxY = 0;
		float width = 0;
		float height = 0;
		CSingleDomino item = null;
		Vector3 temp = Vector3.zero;
		for (int i = 0; i < m_PlayingDominoes.Count; i++)
		{
			item = m_PlayingDominoes[i];
			temp = item.GetLocalPosition();
			width = item.size.x/2;
			height = item.size.y/2;
			if (temp.x - width <= minX)
			{
				minX = temp.x - width;
			}
			if (temp.y - height <= minY)
			{
				minY = temp.y - height;
			}

			if (temp.x + width > maxX)
			{
				maxX = temp.x + width;
			}
			if (temp.y + height > maxY)
			{
				maxY = temp.y + height;
			}
		}
		Vector4 bounds = new Vector4 (minX, minY, maxX, maxY);
		return bounds;
	}

	/// <summary>
	/// First respawns each saved tile at its saved position and rotation, with its sprite looked up
	/// from the deck. Then it relinks anchors and connections by name in a second pass, since a
	/// link target may be spawned later. Finally it restores the size fields and refits the board.
	/// </summary>
	public void LoadFromObject (object value)
	{
		CBoardData data = value as CBoardData;
		CDominoData dObject = null;
		for (int i = 0; i < data.playingDominoes.Count; i++)
		{
			dObject = data.playingDominoes [i];
			dObject.sprite = m_Deck.FindDomino (dObject.GetName()).sprite;
			SpawnDominoOnBoard (dObject, Utilities.ToV3 (dObject.position), Utilities.ToV3 (dObject.rotation));
		}
		CSingleDomino item = null;
		for (int i = 0; i < m_PlayingDominoes.Count; i++)
		{
			item = m_PlayingDominoes[i];
			dObject = item.value;
			if (value == null)
			{
				continue;
			}
			item.anchor = FindDomino(dObject.anchorName);
			item.upConnect = FindDomino(dObject.upConnectName);
			item.downConnect = FindDomino(dObject.downConnectName);
			item.leftConnect = FindDomino(dObject.leftConnectName);
			item.rightConnect = FindDomino(dObject.rightConnectName);
		}
		m_CurrentSize = Utilities.ToV3 (data.currentSize);
		m_FitSize = Utilities.ToV3 (data.fitSize);
		m_SideNeedFit = data.sideNeedFit;
		UpdateSizeBoard (Vector3.zero, GetBound (), null);
	}

	public void LoadFromString (string value)
	{
		// Parses the JSON text with TinyJSON into board data before rebuilding.
		CBoardData info = JSON.Load(value).Make<CBoardData>();
		LoadFromObject (info);
	}

	/// <summary>
	/// Builds a fresh CBoardData on each call from the size fields and each tile's value, in spawn
	/// order; that order is the order in which loading respawns the tiles.
	/// </summary>
	public object SaveToObject ()
	{
		m_Data = new CBoardData ();
		m_Data.currentSize = Utilities.ToV2String (m_CurrentSize);
		m_Data.fitSize = Utilities.ToV2String (m_FitSize);
		m_Data.sideNeedFit = m_SideNeedFit;
		for (int i = 0; i < m_PlayingDominoes.Count; i++)
		{
			m_Data.playingDominoes.Add (m_PlayingDominoes [i].value);
		}
		return m_Data;
	}
		

	public string SaveToString ()
	{
		 return TinyJSON.JSON.Dump(SaveToObject());
	}

	#endregion

	#region INNER CLASSES
	/// <summary>
	/// Serializable so the event can be wired in the Inspector; listeners receive the hand tile
	/// just placed.
	/// </summary>
	[System.Serializable]
	public class UnityEventDominoOnBoard: UnityEvent<CDominoOnHand> { }
	#endregion
}
