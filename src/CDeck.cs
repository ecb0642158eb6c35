/*
 * Manages a 28-tile double-six domino set as a draw pile, plus an on-screen fan of face-down
 * buttons for it. InitDeck loads sprites for the fixed tile list and copies it into the live pile.
 * ShuffleDeck reorders that pile, and Draw or DrawRandom shrink it while raising events. OpenDeck
 * or OpenFakeDeck show one back-face button per remaining tile under a grid layout; a click in
 * OpenDeck hides that button, locks the rest for 0.3 seconds and runs the caller's callback.
 * CloseDeck and ClearDeck hide the fan, and the save methods round-trip the pile as a list or as
 * JSON through TinyJSON. Awake must have run before any display method, since it finds the panels
 * they use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Resource = MyClasses.MyResourceManager;

public class CDeck : MonoBehaviour, ISavableObject
{
    /// <summary>
    /// UnityEvent carrying a drawn tile's sprite, up value and down value; being a serializable
    /// subclass lets listeners be wired in the Inspector.
    /// </summary>
    [Serializable]
    public class UnityEventDrawDomino : UnityEvent<Sprite, int, int> {  }

    [Header("Deck")]
    protected string      m_ImgFormat      = "domino_{0}x{1}";
    protected string      m_DeckImgsFolder = "Images/domino-612x612";
    protected Animator    m_DeckAnimator;
    /// <summary>
    /// Guards both open methods, so a second open while already shown does nothing; only CloseDeck,
    /// directly or through ClearDeck, sets it back to false.
    /// </summary>
    protected bool        m_OpenDeckDisplay;

    protected Transform                  m_HoldOnDeck;
    protected Transform                  m_OnDeckRoot;
    protected GridLayoutGroup            m_OnDeckGroup;
    protected CDominoOnDeck              m_DominoOnDeckPrefab;
    /// <summary>
    /// Buttons set up by the last open, indexed like the pile; the array is reallocated only when
    /// the needed count changes, otherwise it is reused.
    /// </summary>
    protected CDominoOnDeck[]            m_DominoOnDecks;
    protected Sprite                     m_ImageOnDeck;

    [Header("Dominoes")]
    protected List<CDominoData>          m_InitDominoes;
    /// <summary>
    /// Live draw pile; entries copied in by InitDeck are the same objects as in m_InitDominoes, so
    /// sprite updates on one show in the other.
    /// </summary>
    [SerializeField] protected List<CDominoData>          m_Dominoes;

    [Header("Events")]
    public UnityEvent                    OnDeckShuffle;
    public UnityEventDrawDomino          OnDrawACard;
    /// <summary>
    /// Tint for the non-clickable fan shown by OpenFakeDeck.
    /// </summary>
    protected Color                      lightGray = new Color(0.65f, 0.65f, 0.65f, 1f);
    /// <summary>
    /// Created once and reused by HandleInteractable as the 0.3 second lock after a click.
    /// </summary>
    protected WaitForSeconds             m_WaitShortTime = new WaitForSeconds(0.3f);

    public string deckImgsFolder { get { return m_DeckImgsFolder; } set { m_DeckImgsFolder = value; } }
    public Transform holdOnDeck { get { return m_HoldOnDeck; } set { m_HoldOnDeck = value; } }
    public List<CDominoData> dominoes { get { return m_Dominoes; } protected set { m_Dominoes = value; } }
    public int Count { get { return m_Dominoes.Count; } }

    /// <summary>
    /// Runs when Unity creates the component, so the full set exists before Awake; sprites stay
    /// null until LoadInitDominoes fills them. Rows of 7, 6, 5, 4, 3, 2 and 1 give 28 tiles, each
    /// pair of values once with up never above down.
    /// </summary>
    public CDeck()
    {
        m_InitDominoes = new List<CDominoData>()
        {
            new CDominoData() { sprite=null,    spriteName="domino_0x0",    upValue=0,  downValue=0 },
            new CDominoData() { sprite=null,    spriteName="domino_0x1",    upValue=0,  downValue=1 },
            new CDominoData() { sprite=null,    spriteName="domino_0x2",    upValue=0,  downValue=2 },
            new CDominoData() { sprite=null,    spriteName="domino_0x3",    upValue=0,  downValue=3 },
            new CDominoData() { sprite=null,    spriteName="domino_0x4",    upValue=0,  downValue=4 },
            new CDominoData() { sprite=null,    spriteName="domino_0x5",    upValue=0,  downValue=5 },
            new CDominoData() { sprite=null,    spriteName="domino_0x6",    upValue=0,  downValue=6 },

                              new CDominoData() { sprite=null,    spriteName="domino_1x1",    upValue=1,  downValue=1 },
            new CDominoData() { sprite=null,    spriteName="domino_1x2",    upValue=1,  downValue=2 },
            new CDominoData() { sprite=null,    spriteName="domino_1x3",    upValue=1,  downValue=3 },
            new CDominoData() { sprite=null,    spriteName="domino_1x4",    upValue=1,  downValue=4 },
            new CDominoData() { sprite=null,    spriteName="domino_1x5",    upValue=1,  downValue=5 },
            new CDominoData() { sprite=null,    spriteName="domino_1x6",    upValue=1,  downValue=6 },

                                                                 new CDominoData() { sprite=null,    spriteName="domino_2x2",    upValue=2,  downValue=2 },
            new CDominoData() { sprite=null,    spriteName="domino_2x3",    upValue=2,  downValue=3 },
            new CDominoData() { sprite=null,    spriteName="domino_2x4",    upValue=2,  downValue=4 },
            new CDominoData() { sprite=null,    spriteName="domino_2x5",    upValue=2,  downValue=5 },
            new CDominoData() { sprite=null,    spriteName="domino_2x6",    upValue=2,  downValue=6 },

                                                                                                  new CDominoData() { sprite=null,    spriteName="domino_3x3",    upValue=3,  downValue=3 },
            new CDominoData() { sprite=null,    spriteName="domino_3x4",    upValue=3,  downValue=4 },
            new CDominoData() { sprite=null,    spriteName="domino_3x5",    upValue=3,  downValue=5 },
            new CDominoData() { sprite=null,    spriteName="domino_3x6",    upValue=3,  downValue=6 },

                                                                                                                               new CDominoData() { sprite=null,    spriteName="domino_4x4",    upValue=4,  downValue=4 },
            new CDominoData() { sprite=null,    spriteName="domino_4x5",    upValue=4,  downValue=5 },
            new CDominoData() { sprite=null,    spriteName="domino_4x6",    upValue=4,  downValue=6 },

                                                                                                                                                                new CDominoData() { sprite=null,    spriteName="domino_5x5",    upValue=5,  downValue=5 },
            new CDominoData() { sprite=null,    spriteName="domino_5x6",    upValue=5,  downValue=6 },

                                                                                                                                                                                                new CDominoData() { sprite=null,    spriteName="domino_6x6",    upValue=6,  downValue=6 },
        };
    }

    /// <summary>
    /// Caches the animator, loads the button prefab and finds the two panels by name; later methods
    /// assume all of these are set. The empty array lets CloseDeck and DisableButtonsOnDeck run
    /// before any open.
    /// </summary>
    protected virtual void Awake()
    {
        m_DeckAnimator       = GetComponent<Animator>();
        m_DominoOnDeckPrefab = Resources.Load<CDominoOnDeck>("Dominoes/DominoOnDeck");
        m_DominoOnDecks      = new CDominoOnDeck[0];
        m_OnDeckRoot         = MyClasses.MyUtilities.FindObjectInAllLayers(this.gameObject, "DominoesOnDeckPanel").transform;
        m_OnDeckGroup        = m_OnDeckRoot.GetComponent<GridLayoutGroup>();
        m_HoldOnDeck         = MyClasses.MyUtilities.FindObjectInAllLayers(this.gameObject, "HoldOnDeck").transform;
    }

    /// <summary>
    /// Sprites are loaded first so the copied pile holds tiles that already have art. The list is a
    /// new one but its tiles are shared with the full set, and it always starts with all 28 tiles,
    /// whatever was drawn before.
    /// </summary>
    public virtual void InitDeck()
    {
        LoadInitDominoes();
        m_Dominoes = new List<CDominoData>(m_InitDominoes);
    }

    /// <summary>
    /// Looks up each tile's sprite by exact name in the selected style's resource folder, first for
    /// the full set and then for the live pile. A tile with no matching sprite keeps the sprite it
    /// had. Ends by refreshing the back-face art through ReloadStyle.
    /// </summary>
    public virtual void LoadInitDominoes()
    {
        string path = CGameSetting.GetDominoesStylePaths(CGameSetting.DOMINO_STYLE_SELECTED);
        Sprite[] sprites = Resources.LoadAll<Sprite>(path);
        CDominoData data;
        string spriteName;

        for (int i = 0; i < m_InitDominoes.Count; i++)
        {
            data = m_InitDominoes[i];
            spriteName = string.Format(m_ImgFormat, data.upValue, data.downValue);
            for (int j = 0; j < sprites.Length; j++)
            {
                if (sprites[j].name == spriteName)
                {
                    data.sprite = sprites[j];
                    data.spriteName = spriteName;
                    break;
                }
            }
        }

        // A loaded pile holds its own tile objects rather than the full set's, so its sprites must
        // be updated separately.
        for (int i = 0; i < m_Dominoes.Count; i++)
        {
            data = m_Dominoes[i];
            spriteName = string.Format(m_ImgFormat, data.upValue, data.downValue);
            for (int j = 0; j < sprites.Length; j++)
            {
                if (sprites[j].name == spriteName)
                {
                    data.sprite = sprites[j];
                    data.spriteName = spriteName;
                    break;
                }
            }
        }

        ReloadStyle();
    }

    public virtual void ClearDeck()
    {
        // Stops pending Invoke calls and coroutines, including a pending unlock from
        // HandleInteractable, before tearing the deck down.
        CancelInvoke();
        StopAllCoroutines();

        // DestroyImmediate removes the child at once, so the loop ends when HoldOnDeck is empty.
        while (m_HoldOnDeck.childCount > 0)
        {
            DestroyImmediate(m_HoldOnDeck.GetChild(0).gameObject);
        }

        // TrimExcess drops the list's spare capacity now that it is empty.
        m_Dominoes.Clear();
        m_Dominoes.TrimExcess();
        CloseDeck();
    }

    /// <summary>
    /// Reloads the back-face sprite for the selected style and applies it, in white, to every
    /// button under the panel. Passing a null callback also removes any click handler those buttons
    /// had.
    /// </summary>
    public virtual void ReloadStyle()
    {
        string path = CGameSetting.GetDominoesStylePaths(CGameSetting.DOMINO_STYLE_SELECTED);
        m_ImageOnDeck = Resource.LoadSprite(path + "/domino_back_deck", true);

        int count = m_OnDeckRoot.childCount;
        CDominoOnDeck child = null;
        for (int i = 0; i < count; i++)
        {
            child = m_OnDeckRoot.GetChild(i).GetComponent<CDominoOnDeck>();
            child.Set(m_ImageOnDeck, UnityEngine.Color.white, null);
        }
    }

    public virtual void ShuffleDeck()
    {
        CDominoData temp;
        int index;
        // Each position is swapped with a random position at or after it, so every order is equally
        // likely. An empty list swaps nothing but still raises OnDeckShuffle.
        for (int i = 0; i < m_Dominoes.Count; i++)
        {
            // Random.Range with ints excludes the upper bound, so the pick lies in i to Count - 1;
            // with 4 tiles, i = 2 picks 2 or 3.
            index = UnityEngine.Random.Range(i, m_Dominoes.Count);
            temp = m_Dominoes[i];
            m_Dominoes[i] = m_Dominoes[index];
            m_Dominoes[index] = temp;
        }

        if (OnDeckShuffle != null) { OnDeckShuffle.Invoke(); }
    }

    /// <summary>
    /// Shows the fan with every back face tinted light gray and no click handlers, building the
    /// buttons the same way OpenDeck does.
    /// </summary>
    public virtual void OpenFakeDeck()
    {
        if (m_OpenDeckDisplay) { return; }
        //  Handle open deck display
        m_OpenDeckDisplay = true;
        m_DeckAnimator.SetBool("IsOpen", true);
        m_OnDeckGroup.enabled = true;

        //  Handle init
        int count = Mathf.Max(m_OnDeckRoot.childCount, m_Dominoes.Count);
        if (count != m_DominoOnDecks.Length) { m_DominoOnDecks = new CDominoOnDeck[count]; }

        CDominoOnDeck child = null;
        for (int i = 0; i < count; i++)
        {
            //  Deactive/Disable tile on deck
            if (i >= m_Dominoes.Count)
            {
                var child_tran = m_OnDeckRoot.GetChild(i);
                child_tran.gameObject.SetActive(false);
            }
            //  Init new tile on deck
            else
            {
                //  Create new button:
                if (i >= m_OnDeckRoot.childCount)
                {
                    child = Instantiate<CDominoOnDeck>(m_DominoOnDeckPrefab);
                    // Instantiated buttons are appended, so the new child's index equals i and
                    // later GetChild(i) calls line up with the pile.
                    child.transform.SetParent(m_OnDeckRoot);
                }
                //  Get prefab from child:
                else
                {
                    child = m_OnDeckRoot.GetChild(i).GetComponent<CDominoOnDeck>();
                }

                //  Init request:
                child.Clear();
                child.gameObject.SetActive(true);
                // SetParent keeps world placement by default, so local position, rotation and
                // scale are reset for the button to sit cleanly in the grid.
                child.transform.localPosition = Vector3.zero;
                child.transform.localRotation = Quaternion.identity;
                child.transform.localScale    = Vector3.one;
                child.Set(m_ImageOnDeck, lightGray, null);

                m_DominoOnDecks[i] = child;
            }
        }
    }

    /// <summary>
    /// Same build as OpenFakeDeck but with white, clickable buttons; callback runs after each
    /// click, once the button's own handling is done.
    /// </summary>
    public virtual void OpenDeck(UnityAction callback)
    {
        if (m_OpenDeckDisplay) { return; }
        StopCoroutine(HandleInteractable(true));
        //  Handle open deck display
        m_OpenDeckDisplay = true;
        m_DeckAnimator.SetBool("IsOpen", true);
        m_OnDeckGroup.enabled = true;

        //  Handle init
        int count = Mathf.Max(m_OnDeckRoot.childCount, m_Dominoes.Count);
        if (count != m_DominoOnDecks.Length) { m_DominoOnDecks = new CDominoOnDeck[count]; }

        CDominoOnDeck child = null;
        for (int i = 0; i < count; i++)
        {
            //  Deactive/Disable tile on deck
            if (i >= m_Dominoes.Count)
            {
                var child_tran = m_OnDeckRoot.GetChild(i);
                child_tran.gameObject.SetActive(false);
            }
            //  Init new tile on deck
            else
            {
                //  Create new button:
                if (i >= m_OnDeckRoot.childCount)
                {
                    child = Instantiate<CDominoOnDeck>(m_DominoOnDeckPrefab);
                    child.transform.SetParent(m_OnDeckRoot);
                }
                //  Get prefab from child:
                else
                {
                    child = m_OnDeckRoot.GetChild(i).GetComponent<CDominoOnDeck>();
                }

                //  Init request:
                child.Clear();
                child.gameObject.SetActive(true);
                child.transform.localPosition = Vector3.zero;
                child.transform.localRotation = Quaternion.identity;
                child.transform.localScale = Vector3.one;
                // Buttons still locked by DisableButtonsOnDeck(false) get the handler too, and take
                // clicks once HandleInteractable unlocks them.
                child.Set(m_ImageOnDeck, UnityEngine.Color.white, delegate (CDominoOnDeck button)
                {
                    // Hiding the clicked button and then locking all buttons keeps a second tile
                    // from being picked until HandleInteractable unlocks them 0.3 seconds later.
                    DisableButtonOnDeck(button);
                    DisableButtonsOnDeck(false);
                    StartCoroutine(HandleInteractable(true));
                    // A layout group leaves out inactive children and would close the gap, so the
                    // grid is turned off to keep the other buttons where they are.
                    m_OnDeckGroup.enabled = false;

                    if (callback != null) { callback(); }
                });

                m_DominoOnDecks[i] = child;
            }
        }
    }

    /// <summary>
    /// Clears each tracked button's handler and hides it, then turns the grid back on so the next
    /// open lays the buttons out again.
    /// </summary>
    public virtual void CloseDeck()
    {
        m_OpenDeckDisplay = false;
        m_DeckAnimator.SetBool("IsOpen", false);

        for (int i = 0; i < m_DominoOnDecks.Length; i++)
        {
            m_DominoOnDecks[i].Clear();
            m_DominoOnDecks[i].gameObject.SetActive(false);
        }

        m_OnDeckGroup.enabled = true;
    }

    /// <summary>
    /// Waits 0.3 seconds, then passes value to every tracked button; with true it unlocks the
    /// buttons that a click locked.
    /// </summary>
    protected virtual IEnumerator HandleInteractable(bool value)
    {
        yield return m_WaitShortTime;
        DisableButtonsOnDeck(value);
    }

    /// <summary>
    /// value goes straight to SetInteractable, so false locks every tracked button and true unlocks
    /// it.
    /// </summary>
    public virtual void DisableButtonsOnDeck(bool value)
    {
        for (int i = 0; i < m_DominoOnDecks.Length; i++)
        {
            m_DominoOnDecks[i].SetInteractable(value);
        }
    }

    /// <summary>
    /// Hides the given button only if it is currently visible in the hierarchy.
    /// </summary>
    public virtual void DisableButtonOnDeck(CDominoOnDeck value)
    {
        if (value.gameObject.activeInHierarchy) { value.gameObject.SetActive(false); }
    }

    /// <summary>
    /// Hides one visible deck button picked at random. The grid is turned off first so the rest
    /// stay in place.
    /// </summary>
    public virtual void DisableRandomButtonOnDeck()
    {
        if (m_Dominoes.Count == 0) { return; }

        // Up to 99 random picks are tried, and picks that land on hidden buttons are retried, so
        // when few buttons remain visible the loop may end with none hidden.
        int numTrying = 99;
        m_OnDeckGroup.enabled = false;

        while (numTrying > 0)
        {
            int index = UnityEngine.Random.Range(0, m_OnDeckRoot.childCount);
            var child = m_OnDeckRoot.GetChild(index);
            if (child.gameObject.activeInHierarchy)
            {
                child.gameObject.SetActive(false);
                break;
            }
            numTrying--;
        }
    }

    /// <summary>
    /// On an empty pile Random.Range(0, 0) returns 0, and Draw(0) then returns null.
    /// </summary>
    public virtual CDominoData DrawRandom()
    {
        int index = UnityEngine.Random.Range(0, m_Dominoes.Count);
        return Draw(index);
    }

    /// <summary>
    /// Removes and returns the tile at index, or returns null for an index outside 0 to Count - 1
    /// without raising the event.
    /// </summary>
    public virtual CDominoData Draw(int index)
    {
        if (index < 0 || index >= m_Dominoes.Count) { return null; }

        CDominoData re = m_Dominoes[index];

        // The event fires before removal, so listeners still see the tile in the pile.
        if (OnDrawACard != null) { OnDrawACard.Invoke(re.sprite, re.upValue, re.downValue); }

        m_Dominoes.RemoveAt(index);
        m_Dominoes.TrimExcess();

        return re;
    }

    /// <summary>
    /// Matches on GetName, so "Domino-3_5" finds the full set's 3-5 tile; the result is the shared
    /// full-set entry, not a copy.
    /// </summary>
    public virtual CDominoData FindDomino(string name)
    {
        CDominoData re = null;

        for(int i = 0; i < m_InitDominoes.Count; i++)
        {
            re = m_InitDominoes[i];
            if (re.GetName().Equals(name)) { return re; }
        }

        return re;
    }

    /// <summary>
    /// Same value as Count: the number of tiles left to draw.
    /// </summary>
    public virtual int GetBoneYard() { return m_Dominoes.Count; }

    /// <summary>
    /// Replaces the pile with a copy of the given list, then gives each tile the sprite of the
    /// full-set tile with the same name. LoadInitDominoes must have filled the full set's sprites
    /// first for loaded tiles to show art. A value that is not a List&lt;CDominoData&gt; becomes
    /// null through the as cast, and the List constructor then throws.
    /// </summary>
    public void LoadFromObject(object value)
    {
        m_Dominoes = new List<CDominoData>(value as List<CDominoData>);
        CDominoData data = null;
        for (int i = 0; i < m_Dominoes.Count; i++)
        {
            data = m_Dominoes[i];
            data.sprite = FindDomino(data.GetName()).sprite;
        }
    }

    /// <summary>
    /// Parses the JSON with TinyJSON into a tile list, then loads that list through LoadFromObject.
    /// </summary>
    public void LoadFromString(string value)
    {
        LoadFromObject(TinyJSON.JSON.Load(value).Make<List<CDominoData>>());
    }

    /// <summary>
    /// Returns a new list so later draws do not change the saved one; the tiles inside are still
    /// shared.
    /// </summary>
    public object SaveToObject()
    {
        return new List<CDominoData>(m_Dominoes);
    }

    public string SaveToString()
    {
        // Serializes the live pile to JSON with TinyJSON; LoadFromString reads this form back.
        return TinyJSON.JSON.Dump(m_Dominoes);
    }
}
