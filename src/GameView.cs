/*
 * Runs the on-screen solitaire table. It keeps the card model as lists per container and column,
 * and one pooled card object per card id. It animates every deal, drag, draw, move, flip, undo,
 * hint, magic-stick move and end celebration. Input arrives through the CardDragListenerDelegate
 * callbacks: they pick cards, test a drop with TestMove, then call Move, Draw or Flip, which edit
 * mCards first and tween objects to positions GetCardTargetWorldPosition derives from the new
 * model. Finished moves go on mHistoryOperations for UndoOperation, while GenerateHints,
 * GenerateCollectOp and UseMagicStick search the same model. LoadGameData or SetHistory must fill
 * mCards before StartGame or ContinueGame, and Clear resets everything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DragonBones;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Assertions;
using My2DTools;

public class GameView : MonoBehaviour, CardDragListenerDelegate
{
    /// <summary>
    /// Pool keys: each path is given both to ObjectPool.GetObject and to RecycleObject, so an
    /// object must go back under the same path it was taken with.
    /// </summary>
    private const string CARD_PREFAB_PATH = "Prefabs/GameCore/PokerCard";
    private const string CARD_GLOW_PREFAB_PATH = "Prefabs/Effects/CardGlow";
    private const string CELEBRATE_FIREWORK_PREFAB_PATH = "Prefabs/Effects/Fireworks";
    private const string MS_IN_PREFAB_PATH = "Prefabs/Effects/msineffect";
    private const string MS_OUT_PREFAB_PATH = "Prefabs/Effects/msouteffect";
    private const string MS_PREFAB_PATH = "Prefabs/Effects/mseffect";

    /// <summary>
    /// How deck column 1 fans its face-up cards. In GetCardTargetWorldPosition both values give the
    /// same x while mFrontFacingCardAtDeckCount is 3.
    /// </summary>
    public enum DeckExpandType
    {
        LeftOpen,
        RightOpen,
    }

    /// <summary>
    /// Lifecycle: Empty after Awake or Clear, DealingCards until every dealt card lands, Running
    /// for play, and AutoCollecting from AutoCollect on. Drag input is refused in any state but
    /// Running.
    /// </summary>
    public enum State
    {
        Empty,
        DealingCards,
        Running,
        AutoCollecting,
    }

    /// <summary>
    /// Result of TestMove. Only the two Ok values let AttemptMove animate a move; every error value
    /// sends the dragged cards back to their slots.
    /// </summary>
    public enum MoveResultCode
    {
        OkMove, OkMoveAndReveal,
        ErrorSameColor, ErrorValueUnordered, ErrorNonKingToFree, ErrorNonAceToFoundation,
        ErrorDiffSuitToFoundation, ErrorTooManyCardToFoundation, ErrorUnorderedToFoundation, ErrorCardToDeck
    }

    /// <summary>
    /// Sent to handleEventDelegate with a data object that depends on the event: MoveData,
    /// DrawData, a CardPosition, an Operation, the draw count or null.
    /// </summary>
    public enum EventType
    {
        DragCardWillBegin,
        DragCardBegan,
        DragCardEnded,
        ConcatCardBegin,
        ConcatCardEnd,
        ConcatCardAndRevealBegin,
        ConcatCardAndRevealStartReveal,
        ConcatCardAndRevealEnd,
        ConcatCardUsingMagicStickBegin,
        ConcatCardUsingMagicStickEnd,
        DrawCardBegin,
        DrawCardEnd,
        UndoRevealCard,
        UndoConcatCard,
        UndoDrawCard,
        DealCardBegin,
        DealCardEnd,
        CelebrateBegin,
        CelebrateEnd,
        StartNewGame,
    }

    /// <summary>
    /// Saved-game extras. LoadGameExtraData reads only the two deck traverse fields; the history
    /// and concat counts in here are not read by this class.
    /// </summary>
    public struct ExtraData
    {
        public List<Operation> historyOps;
        public List<int>       cardConcatTimes;
        public int             deckTraverseCount;
        public int             deckTraverseLimit;
    }

    public State             currentState { get { return mCurrentState; } }
    public delegate void     HandleGameViewEvent(EventType eventType, object data);

    public DeckExpandType    deckExpandType;
    public HandleGameViewEvent handleEventDelegate { get; set; }
    public DeckController    deckController;
    public TableauController tableauController;
    public FoundationController foundationController;
    public GameObject        magicStickRight;
    public GameObject        magicStickLeft;

    /// <summary>
    /// Z given to lifted cards; TakeUpCards subtracts mCardThickness per list index from it, so the
    /// list order decides which lifted card is drawn over which.
    /// </summary>
    public float             takenUpCardPositionZ;
    /// <summary>
    /// Horizontal step between fanned cards in deck column 1, multiplied by the fan slot 0..2.
    /// </summary>
    public float             deckHorzPadding;
    /// <summary>
    /// Vertical step below a face-up tableau card; tableauVertPaddingBack is the step below a
    /// face-down one, so a column's height depends on how many cards are revealed.
    /// </summary>
    public float             tableauVertPaddingFront;
    public float             tableauVertPaddingBack;

    /// <summary>
    /// Card model indexed [container][column][row], the container index being the ContainerType
    /// value. Row 0 is the bottom of a column and the last row is its top, the only place cards are
    /// added to.
    /// </summary>
    private List<CardModel>[][] mCards;
    /// <summary>
    /// Card objects sorted by card id in SpawnCards, so the list index equals the id.
    /// GetGameObjectWithCardId relies on ids running 0..Count-1 with no gaps.
    /// </summary>
    private List<GameObject>    mCardObjects;
    /// <summary>
    /// Per card id: forward Moves that started with that card minus the ones undone. GenerateHints
    /// skips tableau cards whose count is not 0.
    /// </summary>
    private List<int>           mCardConcatTimes;
    /// <summary>
    /// Pooled magic stick and the path object of the current UseMagicStick run; ExecuteSchedules
    /// returns or destroys them if the game is cleared during that animation.
    /// </summary>
    private GameObject          usingMagicStick;
    private GameObject          usingStickMovePath;

    /// <summary>
    /// Tween speeds in world units per unit of action time: each move's duration is distance
    /// divided by one of these, so a 6 unit move at 30 takes 0.2.
    /// </summary>
    private readonly float      kMoveCardsBackSpeed   = 30f;
    private readonly float      kMoveHintCardsSpeed   = 15f;
    private readonly float      kMoveMagicStickCardsSpeed = 20f;
    private readonly float      kFixColSpeed          = 10f;
    private readonly float      kDrawCardsSpeed       = 15f;
    private readonly float      kMoveCardsSpeed       = 30f;
    /// <summary>
    /// Number of deck column 1 cards shown fanned out. It also picks which deck cards FixCol
    /// re-lays and where the magic stick hits a deck card.
    /// </summary>
    private readonly int        mFrontFacingCardAtDeckCount = 3;
    /// <summary>
    /// Set on the first OnCardDragMoved so the touched cards are lifted once per drag, not on every
    /// pointer move.
    /// </summary>
    private bool                mTouchingCardsHaveMoved;
    /// <summary>
    /// Cards moved per deck click. GetValidOprandsFromDeck steps by it to predict which deck card
    /// each further draw exposes.
    /// </summary>
    private int                 mMaxDrawCount;
    /// <summary>
    /// Recycles of deck column 1 back into column 0 so far. Draw adds 1 for each forward recycle
    /// and takes 1 back when a recycle is undone.
    /// </summary>
    private int                 mDeckTraverseCount;
    /// <summary>
    /// A negative value means no limit; see HasReachedDeckTraverseLimit for how it compares with
    /// mDeckTraverseCount.
    /// </summary>
    private int                 mDeckTraverseLimit;

    /// <summary>
    /// Set before, and cleared in the final callback of, every animated move, draw, flip, undo or
    /// magic-stick action. The drag callbacks refuse input while it is set.
    /// </summary>
    private bool                mIsRunningAnimate;
    private bool                mLeftHand;

    /// <summary>
    /// Repeating auto-hint timer, and the half-second follow-up timer it starts after each hint;
    /// CancelAutoHint stops both.
    /// </summary>
    private ActionRun           mCountDownToAutoHint;
    private ActionRun           mCountDownToAutoHintVice;
    /// <summary>
    /// Deck column 0 base object. A tap on the empty base reaches OnCardDragEnded with a sender
    /// that has no CardController, and is treated as a deck click.
    /// </summary>
    private GameObject          mDeck0Base;
    /// <summary>
    /// Non-null while a hint animation runs. The hint's final callback clears it, and
    /// StopHintingAnimate stops it early.
    /// </summary>
    private ActionRun           mRunningHintAnimate;

    private State               mCurrentState;
    /// <summary>
    /// Set by SkipCelebrate; ScheduleThrowCard then schedules no further throws.
    /// </summary>
    private bool                mIsCelebrateSkipped;
    /// <summary>
    /// Counts celebration throws that have landed; CelebrateEnd fires when it reaches 52.
    /// </summary>
    private int                 mExplodedCardCount;
    /// <summary>
    /// Z step between stacked cards: row r sits at z -(r+1)*0.02 relative to its base, so row 2 is
    /// at -0.06.
    /// </summary>
    private readonly float      mCardThickness = 0.02f;

    /// <summary>
    /// Cards picked up by the current drag, grabbed card first. While non-empty it also makes
    /// isRunningAnimate true.
    /// </summary>
    private List<GameObject>    mTouchingCards     = new List<GameObject>();
    /// <summary>
    /// Glow objects taken from the pool for the celebration; recycled by CleanCelebrate, or one at
    /// a time as each thrown card lands.
    /// </summary>
    private List<GameObject>    mUsingCardGlow     = new List<GameObject>();
    /// <summary>
    /// Completed player and auto-collect operations, newest on top, for UndoOperation. The magic
    /// stick clears it.
    /// </summary>
    private Stack<Operation>    mHistoryOperations = new Stack<Operation>();
    /// <summary>
    /// Temporary sprite copies and frames shown by hint animations; destroyed when the hint ends or
    /// is stopped.
    /// </summary>
    private List<GameObject>    mHintObjects       = new List<GameObject>();
    /// <summary>
    /// One repeating glow fade per foundation column. ShowCelebrateAnim indexes it by column, so
    /// the foundation can have at most 4 columns.
    /// </summary>
    private ActionRun[]         mFadeInAndOut      = new ActionRun[4];
    /// <summary>
    /// Running throw and spin actions of the celebration, kept so CleanCelebrate can stop them.
    /// </summary>
    private List<ActionRun>     actionsThrow       = new List<ActionRun>();
    private List<ActionRun>     actionsRotate      = new List<ActionRun>();

    public int maxDrawCount { get { return mMaxDrawCount; } }

    /// <summary>
    /// True when every foundation column holds at least 13 cards. CollectLoop stops on it, and
    /// ShowCelebrateAnim relies on it because it reads rows 0..12 of every foundation column.
    /// </summary>
    public bool isFinished
    {
        get
        {
            for (var col = 0; col < mCards[(int) ContainerType.FOUNDATION].Length; col++)
            {
                if (mCards[(int) ContainerType.FOUNDATION][col].Count < 13)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public bool isAutoCollectable
    {
        get
        {
            // With an unlimited deck and a draw count of 1, any deck card can be reached, so only
            // face-down tableau cards block collecting. Otherwise the deck must also be used up:
            // column 0 empty and at most one card in column 1.
            if (mDeckTraverseLimit < 0 && maxDrawCount == 1)
            {
                return unrevealedCount == 0;
            }
            var deck = this[ContainerType.DECK];
            return unrevealedCount == 0 && deck[0].Count == 0 && deck[1].Count <= 1;
        }
    }

    /// <summary>
    /// GenerateHints is lazy, so this stops at the first hint found instead of building all of
    /// them.
    /// </summary>
    public bool isDeadEnd
    {
        get
        {
            // enum to see if there is a valid move
            return !GenerateHints().GetEnumerator().MoveNext();
        }
    }

    /// <summary>
    /// Counts face-down tableau cards only; deck and foundation cards are not counted.
    /// </summary>
    public int unrevealedCount
    {
        get
        {
            var tableau = this[ContainerType.TABLEAU];
            var retval  = 0;
            for (var col = 0; col < tableau.Length; col++)
            {
                for (var row = 0; row < tableau[col].Count; row++)
                {
                    retval += tableau[col][row].frontIsShown ? 0 : 1;
                }
            }
            return retval;
        }
    }

    /// <summary>
    /// The indexers read straight from mCards and throw on an out-of-range column or row. The lists
    /// they return are the live model, so editing them changes the game.
    /// </summary>
    public CardModel this[CardPosition position]
    {
        get { return mCards[(int) position.containerType][position.col][position.row]; }
    }

    public List<CardModel> this[ColumnPosition position]
    {
        get { return mCards[(int) position.containerType][position.col]; }
    }

    public List<CardModel>[] this[ContainerType containertType]
    {
        get { return mCards[(int) containertType]; }
    }

    /// <summary>
    /// Events are dropped when no handler is set.
    /// </summary>
    private void FireEvent(EventType eventType, object data = null)
    {
        if (handleEventDelegate != null)
        {
            handleEventDelegate(eventType, data);
        }
    }

    /// <summary>
    /// Also true during a drag, because mTouchingCards stays filled from OnCardDragBegan until
    /// OnCardDragEnded clears it.
    /// </summary>
    public bool isRunningAnimate
    {
        get { return mIsRunningAnimate || mTouchingCards.Count > 0; }
    }

    public bool isRunningHintAnimate
    {
        get { return mRunningHintAnimate != null; }
    }

    /// <summary>
    /// Wires the deck base and the pref and dialog listeners, and warms the pools. ReleaseEvent
    /// removes the two listener registrations, so they must stay paired with these.
    /// </summary>
    private void Awake()
    {
        mDeck0Base = deckController.transform.Find("cardbase0").gameObject;
        mDeck0Base.GetComponent<CardDraggableListener>().listenerDelegate = this;
        mCurrentState = State.Empty;

        // Left-hand mode is read once here and then kept current by OnHandModeChange.
        mLeftHand = Prefs.Instance.GetBool("left_hand_mode");
        magicStickLeft.SetActive(mLeftHand);
        magicStickRight.SetActive(!mLeftHand);
        Prefs.Instance.AddOnValueChangeListener("left_hand_mode", OnHandModeChange);

        DialogManager.Instance.onDialogEvent += OnDialogEvent;
        
        // 52 card objects are preloaded; SpawnCards later takes one per card model.
        ObjectPool.Instance.PreloadObjects(CARD_PREFAB_PATH, 52);
        ObjectPool.Instance.PreloadObjects(MS_IN_PREFAB_PATH, 1);
        ObjectPool.Instance.PreloadObjects(MS_OUT_PREFAB_PATH, 1);
        // The stick is taken, switched on and off once, and returned, so the pool holds an
        // instance that has already been activated.
        GameObject magicStick = ObjectPool.Instance.GetObject(MS_PREFAB_PATH);
        magicStick.SetActive(true);
        magicStick.SetActive(false);
        ObjectPool.Instance.RecycleObject(MS_PREFAB_PATH,magicStick);

    }

    /// <summary>
    /// Layers for inputable / not inputable
    /// </summary>
    /// <param name="dialog"></param>
    /// <param name="etype"></param>
    private void OnDialogEvent(DialogController dialog, DialogController.EventType etype)
    {
        // Only full-screen dialogs matter. When one finishes showing or starts hiding, the whole
        // view moves to the Invisible layer if any full-screen dialog is still in the manager's
        // list, and back to Default otherwise.
        if (dialog.isFullScreen)
        {
            if (etype == DialogController.EventType.AnimateDismissStart || etype == DialogController.EventType.AnimateShowFinish)
            {
                var existFullScreen = DialogManager.Instance.dialogs.Find(d => d.isFullScreen);
                var destLayer       = existFullScreen ? LayerMask.NameToLayer("Invisible") : LayerMask.NameToLayer("Default");
                // Skips the recursive walk when the layer would not change.
                if (destLayer != this.gameObject.layer)
                {
                    SetLayerRecursively(this.gameObject, destLayer);
                }
            }            
        }
    }

    /// <summary>
    /// Sets the layer on the object, then depth first on every descendant.
    /// </summary>
    private void SetLayerRecursively(GameObject gobj, int layer)
    {
        gobj.layer = layer;
        for (var i = 0; i < gobj.transform.childCount; i++)
        {
            var child = gobj.transform.GetChild(i).gameObject;
            SetLayerRecursively(child, layer);
        }
    }

    /// <summary>
    /// Linear search over every container, column and row. If no card has the id, it returns the
    /// default CardPosition, which reads as container 0, column 0, row 0 and can't be told apart
    /// from a real match there.
    /// </summary>
    public CardPosition GetCardPositionById(int cardId)
    {
        for (var containerIndex = 0; containerIndex < mCards.Length; containerIndex++)
        {
            var container = mCards[containerIndex];
            for (var colIndex = 0; colIndex < container.Length; colIndex++)
            {
                var col = container[colIndex];
                for (var rowIndex = 0; rowIndex < col.Count; rowIndex++)
                {                    
                    if (cardId == col[rowIndex].id)
                    {
                        return new CardPosition((ContainerType) containerIndex, colIndex, rowIndex);
                    }
                }
            }
        }
        return new CardPosition();
    }

    /// <summary>
    /// Returns the card at position and the cards above it, at most maxCardCount. For example,
    /// reading a 5-card column from row 2 with maxCardCount 1 gives only the row-2 card. The UInt16
    /// default works as no limit.
    /// </summary>
    private List<CardModel> RetrieveCardList(CardPosition position, int maxCardCount = UInt16.MaxValue)
    {
        var col    = this[new ColumnPosition(position)];
        var retval = new List<CardModel>();
        for (var row = position.row; row < col.Count && retval.Count < maxCardCount; row++)
        {
            retval.Add(this[new CardPosition(position.containerType, position.col, row)]);
        }
        return retval;
    }

    /// <summary>
    /// Derives where a card belongs from the current model, so callers edit mCards first and call
    /// this afterwards. Z is -(row+1)*mCardThickness relative to the column base, so higher rows
    /// get more negative z.
    /// </summary>
    private Vector3 GetCardTargetWorldPosition(CardPosition position)
    {
        var list = this[position.containerType];
        switch (position.containerType)
        {
            case ContainerType.DECK:
            {
                var clickedBasePos = GetGameObjectAtColBase(new ColumnPosition(position)).transform.position;
                // Column 0 stacks every card on the base; cards differ only in z.
                if (position.col == 0)
                {
                    return new Vector3(clickedBasePos.x, clickedBasePos.y, -(position.row + 1) * mCardThickness);
                }
                else if (position.col == 1)
                {
                    // horzPaddingMul is the fan slot, 0..2. Right hand with at most 3 cards: slot
                    // equals row. Left hand: the top card is always slot 2, so with 2 cards row 0
                    // gets 2-(2-1)=1 and row 1 gets 2. With more than 3 cards only the top three
                    // fan: a count of 5 gives rows 4,3,2 slots 2,1,0, and lower rows slot 0.
                    var horzPaddingMul = 0;
                    if (this[new ColumnPosition(ContainerType.DECK, 1)].Count <= mFrontFacingCardAtDeckCount)
                    {
                        horzPaddingMul = mLeftHand ? mFrontFacingCardAtDeckCount - 1 - (this[new ColumnPosition(ContainerType.DECK, 1)].Count - (position.row + 1)) : position.row;
                    }
                    else if (this[new ColumnPosition(ContainerType.DECK, 1)].Count - (position.row  + 1) < mFrontFacingCardAtDeckCount)
                    {
                        horzPaddingMul = mFrontFacingCardAtDeckCount - 1 -
                                         (this[new ColumnPosition(ContainerType.DECK, 1)].Count - (position.row  + 1));
                    }
                    else
                    {
                        horzPaddingMul = 0;
                    }
                    switch (deckExpandType)
                    {
                        case DeckExpandType.RightOpen:
                            return new Vector3(horzPaddingMul * deckHorzPadding, 0, -(position.row + 1) * mCardThickness) + clickedBasePos;
                        case DeckExpandType.LeftOpen:
                            // With mFrontFacingCardAtDeckCount at 3 the subtracted term is 0, so
                            // this matches the RightOpen position.
                            return new Vector3((horzPaddingMul - (mFrontFacingCardAtDeckCount - 3)) * deckHorzPadding, 0,
                                               -(position.row + 1) * mCardThickness) +
                                   clickedBasePos;
                        default:
                            break;
                    }
                    

                }
                // Deck columns other than 0 and 1, and any unmatched expand type, fall through to
                // the zero vector at the end.
                break;
            }
            case ContainerType.FOUNDATION:
            {
                return GetGameObjectAtColBase(new ColumnPosition(position)).transform.position + new Vector3(0, 0, -(position.row + 1) * mCardThickness);
            }
            case ContainerType.TABLEAU:
            {
                // Each card below adds one step: tableauVertPaddingFront for a face-up card,
                // tableauVertPaddingBack for a face-down one. With rows 0 and 1 face down and row
                // 2 face up, row 3 sits 2*back+front below the base.
                var basePos    = GetGameObjectAtColBase(new ColumnPosition(position)).transform.position;
                var col        = this[new ColumnPosition(position)];
                var frontCount = 0;
                var backCount  = 0;
                for (var i = 0; i < position.row; i++)
                {
                    if (col[i].frontIsShown)
                    {
                        frontCount++;
                    }
                    else
                    {
                        backCount++;
                    }
                }
                basePos.y -= this.tableauVertPaddingFront * frontCount + this.tableauVertPaddingBack * backCount;
                basePos.z -= (position.row + 1) * mCardThickness;
                return basePos;
            }
        }
        return new Vector3();
    }

    /// <summary>
    /// Indexing by id works only after SpawnCards has sorted mCardObjects.
    /// </summary>
    public GameObject GetGameObjectWithCardId(int cardId)
    {
        return mCardObjects[cardId];
    }

    /// <summary>
    /// Looks up a child named cardbase&lt;col&gt; under a scene object named for the container. The
    /// names array order must match the ContainerType values used as its index, and GameObject.Find
    /// runs on every call.
    /// </summary>
    public GameObject GetGameObjectAtColBase(ColumnPosition colPos)
    {
        var names = new string[] {"Deck", "Foundation", "Tableau"};
        return GameObject.Find(names[(int) colPos.containerType]).transform.Find("cardbase" + colPos.col).gameObject;
    }
    
    /// <summary>
    /// 获取卡牌对象从一个点到最后
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    public List<GameObject> GetGameObjectListFromPos(CardPosition position)
    {
        // Objects come in row order, bottom first. position is a struct copy, so advancing its row
        // here does not change the caller's value.
        var retval = new List<GameObject>();
        var col    = this[new ColumnPosition(position)];
        while (position.row < col.Count)
        {
            retval.Add(GetGameObjectWithCardId(this[position].id));
            position.row++;
        }

        return retval;
    }

    /// <summary>
    /// Reverse of GetGameObjectAtColBase: the container comes from the parent's name and the column
    /// from the last character of the base's name, so only columns 0..9 parse.
    /// </summary>
    private ColumnPosition GetCardBaseColPosition(GameObject cardBase)
    {
        var names = new string[] {"Deck", "Foundation", "Tableau"};
        return new ColumnPosition((ContainerType) Array.IndexOf(names, cardBase.transform.parent.name),
                                  int.Parse(cardBase.name.Substring(cardBase.name.Length - 1, 1)));
    }

    /// <summary>
    /// Builds mCards from data with new lists for every column, filled with each card's Clone, so
    /// adding or removing cards here does not touch data's lists. Apart from the cards, only the
    /// draw count is taken. The loop assumes exactly 3 containers.
    /// </summary>
    public void LoadGameData(IBasicGameData data)
    {
        mMaxDrawCount = data.drawCount;
        mCards        = new List<CardModel>[3][];
        for (int containerType = 0; containerType < 3; containerType++)
        {
            var srcContainer = data[(ContainerType) containerType];
            var dstContainer = new List<CardModel>[srcContainer.Length];
            mCards[containerType] = dstContainer;
            for (var col = 0; col < srcContainer.Length; col++)
            {
                var srcCol = srcContainer[col];
                var dstCol = new List<CardModel>();
                dstContainer[col] = dstCol;
                for (var row = 0; row < srcCol.Count; row++)
                {
                    dstCol.Add(srcCol[row].Clone() as CardModel);
                }
            }
        }
    }

    /// <summary>
    /// Only sets the two traverse counters, which Draw, HasReachedDeckTraverseLimit and the hint
    /// search read.
    /// </summary>
    public void LoadGameExtraData(ExtraData extras)
    {
        mDeckTraverseCount = extras.deckTraverseCount;
        mDeckTraverseLimit = extras.deckTraverseLimit;
    }

    /// <summary>
    /// Takes one pooled card object per model card, initialises it with that model, parents it to
    /// this view and routes its drag events here.
    /// </summary>
    private void SpawnCards()
    {
        mCardObjects = new List<GameObject>();
        for (int containerIndex = 0; containerIndex < 3; containerIndex++)
        {
            var container = mCards[containerIndex];
            foreach (var col in container)
            {
                for (var i = 0; i < col.Count; i++)
                {
                    var cardObj = ObjectPool.Instance.GetObject(CARD_PREFAB_PATH);
                   
                    cardObj.SetActive(true);
                    //初始化执行
                    cardObj.GetComponent<CardController>().Init(col[i]);
                    cardObj.transform.parent = this.transform;
                    cardObj.GetComponent<CardDraggableListener>().listenerDelegate = this;
                    mCardObjects.Add(cardObj);
                }
            }
        }
        // Sorting by id makes mCardObjects[id] the object of card id, which every later lookup
        // through GetGameObjectWithCardId depends on.
        mCardObjects.Sort((obj1, obj2) =>
                          {
                              var id1 = obj1.GetComponent<CardController>().data.id;
                              var id2 = obj2.GetComponent<CardController>().data.id;
                              if (id1 < id2)
                              {
                                  return -1;
                              }
                              if (id1 > id2)
                              {
                                  return 1;
                              }
                              return 0;
                          });
        // Concat counts start at 0 for every card, indexed by id like mCardObjects.
        mCardConcatTimes = new List<int>();
        for (int i = 0; i < mCardObjects.Count; i++)
        {
            mCardConcatTimes.Add(0);
        }
    }

    /// <summary>
    /// Rotation is reset because the celebration spins cards, and objects go back to the pool
    /// inactive. mCards is dropped too, so LoadGameData or SetHistory must run again before the
    /// next StartGame or ContinueGame.
    /// </summary>
    private void ClearCards()
    {
        mTouchingCards.Clear();
        if (mCardObjects != null)
        {
            foreach (var cardObj in mCardObjects)
            {
                cardObj.SetActive(false);
                cardObj.transform.rotation = new Quaternion();
                ObjectPool.Instance.RecycleObject(CARD_PREFAB_PATH, cardObj);
            }
            mCardObjects.Clear();
        }
        mCards = null;
    }

    /// <summary>
    /// Returns or destroys whatever a running magic stick or a pending ScheduleRecycle still holds.
    /// Clear calls this before StopAllCoroutines, because stopped ScheduleRecycle coroutines would
    /// otherwise never give their objects back to the pool.
    /// </summary>
    private void ExecuteSchedules()
    {
        if (usingMagicStick != null)
        {
            usingMagicStick.SetActive(false);
            ObjectPool.Instance.RecycleObject(MS_PREFAB_PATH,usingMagicStick);
            usingMagicStick = null;
        }
        if (usingStickMovePath != null)
        {
            usingStickMovePath.SetActive(false);
            Destroy(usingStickMovePath);
            usingStickMovePath = null;
        }
        foreach (var record in schedulingRecycle)
        {
            ObjectPool.Instance.RecycleObject(record.Value, record.Key);
        }
        schedulingRecycle.Clear();
    }

    /// <summary>
    /// Puts deck column 0 cards in their places at once, stacks every tableau card face down on the
    /// top deck card, then flies each card to its tableau slot; the top card of each column is
    /// flipped on the way.
    /// </summary>
    private void DealCardsAnimate()
    {
        mCurrentState = State.DealingCards;

        FireEvent(EventType.DealCardBegin);
        float debugStartTime = Time.realtimeSinceStartup;

        var deck        = this[ContainerType.DECK];
        var tableau     = this[ContainerType.TABLEAU];

        for (int i = 0; i < deck[0].Count; i++)
        {
            GetGameObjectWithCardId(deck[0][i].id).transform.position =
                GetCardTargetWorldPosition(new CardPosition(ContainerType.DECK, 0, i));
        }
        // Reads the top card of deck column 0, so that column must not be empty when dealing
        // starts.
        var deckCardPosition = GetGameObjectWithCardId(deck[0][deck[0].Count - 1].id).transform.position;
        for (int col = 0; col < tableau.Length; col++)
        {
            for (int row = 0; row < tableau[col].Count; row++)
            {
                var objId                 = tableau[col][row].id;
                var cardObj               = GetGameObjectWithCardId(objId);
                var srcObjCtrl            = cardObj.GetComponent<CardController>();
                // Only the shown face is set here; the model cards are not changed.
                srcObjCtrl.frontShown     = false;
                cardObj.transform.position = deckCardPosition;
            }
        }

        // Every card's sequence ends in onDone. The 28th completion stops the looping deal sound,
        // sets Running and fires DealCardEnd.
        var doneCount = 0;
        SoundManager.GetInstance().PlayAudio(1, "deal_cards", true);
        ActionRunCallFunc.CallFunc onDone = () =>
                                            {
                                                doneCount++;
                                                if (doneCount == 28)
                                                {
                                                    SoundManager.GetInstance().StopAudio(1);
                                                    mCurrentState = State.Running;
                                                    FireEvent(EventType.DealCardEnd);
                                                    print("deal used time === " + (Time.realtimeSinceStartup - debugStartTime));
                                                }
                                            };
        for (int col = 0; col < tableau.Length; col++)
        {
            for (int row = 0; row < tableau[col].Count; row++)
            {
                var targetPos  = new CardPosition(ContainerType.TABLEAU, col, row);
                var targetId   = tableau[col][row].id;
                var targetObj  = GetGameObjectWithCardId(targetId);
                var targetCtrl = targetObj.GetComponent<CardController>();

                var targetPosition = GetCardTargetWorldPosition(targetPos);
                //根据两点位置计算运行的时间
                float time         = Vector2.Distance(targetObj.transform.position, targetPosition) / 20f;

                // Delay staggers cards by row, then column: 0.05*(L-row-1+L)*row/2 + 0.05*col,
                // with L columns. For L=7, row 0 col 3 waits 0.15; row 1 col 3 waits
                // 0.05*12*1/2+0.15 = 0.45; row 2 col 3 waits 0.55+0.15 = 0.7.
                var actionWait = new ActionRunWait(this, .05f * (tableau.Length - row -1 + tableau.Length) * row / 2 +.05f * col);
                var actionMove = new ActionRunMoveTo(this, targetObj.transform, targetPosition, time);
                var actionCall = new ActionRunCallFunc(this, onDone);
                // Cards below a column's top only move. The top card also gets a 0.5 flip,
                // combined with its move in an ActionRunSpawn.
                if (row != tableau[col].Count - 1)
                {
                    var actionSequence = new ActionRunSequence(this, new ActionRun[] {actionWait, actionMove, actionCall});
                    actionSequence.Run();
                }
                else
                {
                    var actionFlip = targetCtrl.CreateFlipAction(false, 0.5f);
                    var actionSpawn = new ActionRunSpawn(this, new ActionRun[]{actionFlip, actionMove});
                    var actionSequence = new ActionRunSequence(this, new ActionRun[] {actionWait, actionSpawn, actionCall});
                    actionSequence.Run();
                }
            }
        }
    }

    /// <summary>
    /// Stops hint, auto-hint and celebration work, pools the cards, drops history and returns to
    /// Empty; clearData also wipes CardHistorySaver. ExecuteSchedules must stay before
    /// StopAllCoroutines; see ExecuteSchedules.
    /// </summary>
    public void Clear(bool clearData)
    {
        deckController.state = DeckController.State.Recycle;
        StopHintingAnimate();
        CancelAutoHint();
        CleanCelebrate();
        ClearCards();
        ExecuteSchedules();
        StopAllCoroutines();
        mHistoryOperations.Clear();
        mIsRunningAnimate = false;
        mCurrentState     = State.Empty;
        if (clearData)
        {
            CardHistorySaver.Instance.Clear();
        }
    }

    public void StartGame()
    {
        // Fires StartNewGame with the draw count, then spawns objects for the loaded model and
        // deals; LoadGameData must have filled mCards first.
        FireEvent(EventType.StartNewGame, maxDrawCount);
        SpawnCards();
        DealCardsAnimate();
    }

    /// <summary>
    /// A card can be picked up only if it is face up. Deck column 0 cards never can; in deck column
    /// 1 and the foundation only the top card can; any face-up tableau card can, taking the cards
    /// above it along.
    /// </summary>
    private bool IsCardMovable(int cardId)
    {
        var position = GetCardPositionById(cardId);
        var card     = this[position];
        if (!card.frontIsShown)
        {
            return false;
        }
        switch (position.containerType)
        {
            case ContainerType.DECK:
                {
                    if (position.col == 0)
                    {
                        return false;
                    }
                    else
                    {
                        return position.row + 1 == this[new ColumnPosition(position.containerType, position.col)].Count;
                    }
                }
            case ContainerType.FOUNDATION:
                {
                    return this[new ColumnPosition(position.containerType, position.col)].Count == position.row + 1;
                }
            case ContainerType.TABLEAU:
            {
                return true;
            }
        }
        return false;
    }

    public bool OnCardDragWillBegin(GameObject obj, PointerEventData data)
    {
        // Fires DragCardWillBegin before the checks, so listeners hear every attempt, even refused
        // ones. The drag is refused while animating or not Running, for objects without a
        // CardController, and for shaking or immovable cards.
        StopHintingAnimate();
        print("drag will begin");
        FireEvent(EventType.DragCardWillBegin, null);
        if (isRunningAnimate || currentState != State.Running)
        {
            print("return "+ isRunningAnimate + "   "+ (currentState!=State.Running));
            return false;
        }

        if (obj.GetComponent<CardController>() != null)
        {
            return !obj.GetComponent<CardController>().isShaking && IsCardMovable(obj.GetComponent<CardController>().data.id);
        }
        
        return false;
    }

    public void OnCardDragBegan(GameObject obj, PointerEventData data, bool isDragEnable)
    {
        // Fills mTouchingCards: the card alone for deck and foundation, or the card plus every
        // card above it for the tableau, grabbed card first.
        if (isRunningAnimate || currentState != State.Running)
        {
            return;
        }

        FireEvent(EventType.DragCardBegan, null);

        var position = GetCardPositionById(obj.GetComponent<CardController>().data.id);
        if (position.containerType == ContainerType.DECK)
        {
            mTouchingCards.Add(obj);
        }
        else if (position.containerType == ContainerType.FOUNDATION)
        {
            mTouchingCards.Add(obj);
        }
        else
        {
            var col = this[new ColumnPosition(position.containerType, position.col)];
            for (var row = position.row; row < col.Count; row++)
            {
                mTouchingCards.Add(GetGameObjectWithCardId(this[new CardPosition(position.containerType, position.col, row)].id));
            }
        }
        mTouchingCardsHaveMoved = false;
        print("touchingcards size1 === " + mTouchingCards.Count);
    }

    public void OnCardDragMoved(GameObject card, PointerEventData data, Vector3 offset)
    {
        // Cards are lifted to takenUpCardPositionZ on the first move only. Index 0 is the dragged
        // card itself and is not shifted here; the cards following it move by the same offset.
        if (!mTouchingCardsHaveMoved)
        {
            TakeUpCards(mTouchingCards);
            mTouchingCardsHaveMoved = true;
        }
        for (var i = 1; i < mTouchingCards.Count; i++)
        {
            mTouchingCards[i].transform.position += offset;
        }
    }

    public void OnCardDragEnded(GameObject sender, PointerEventData data, bool hasMoved)
    {
        print("drag end " + mTouchingCards.Count);
        // Checks mIsRunningAnimate, not isRunningAnimate, because mTouchingCards is non-empty
        // during a drag and isRunningAnimate would then always be true.
        if (mIsRunningAnimate || currentState != State.Running)
        {
            return;
        }
        // A second pointer ending on a different card is ignored, which leaves the current drag's
        // cards untouched.
        if (mTouchingCards.Count > 0 && mTouchingCards[0] != sender)
        {
            return;
        }
        FireEvent(EventType.DragCardEnded, null);
        if (hasMoved)
        {
            // A drop targets the nearest overlapped top card or empty base in another column.
            // Dropping on a card means the slot after it (its row + 1); dropping on a base means
            // row 0.
            var nearestOverObj = FindNearestOverlappedObjBelow(sender);
            if (nearestOverObj != null)
            {
                var fromPosition = GetCardPositionById(sender.GetComponent<CardController>().data.id);
                CardPosition toPosition;
                if (nearestOverObj.GetComponent<CardController>() != null)
                {
                    toPosition     = GetCardPositionById(nearestOverObj.GetComponent<CardController>().data.id);
                    toPosition.row = toPosition.row + 1;
                }
                else
                {
                    var baseColumn = GetCardBaseColPosition(nearestOverObj);
                    toPosition = new CardPosition(baseColumn.containerType, baseColumn.col, 0);
                }
                // Dropping back onto the slot the card came from only returns the cards.
                if (fromPosition == toPosition)
                {
                    MoveCardsback();
                }
                else
                {
                    AttemptMove(fromPosition, toPosition);
                }
            }
            else
            {
                MoveCardsback();
            }
        }
        else
        {
            // A tap without moving. A deck column 0 card draws. Any other movable card tries
            // AutoMoveCard and shakes when no move exists. A sender without CardController is a
            // deck base, handled as a deck click (draw or recycle).
            if (sender.GetComponent<CardController>() != null)
            {
                var position = GetCardPositionById(sender.GetComponent<CardController>().data.id);
                if (position.containerType == ContainerType.DECK && position.col == 0)
                {
                    OnDeck0Clicked();
                }
                else if (IsCardMovable(sender.GetComponent<CardController>().data.id) && !sender.GetComponent<CardController>().isShaking &&
                         !AutoMoveCard(this[position].id))
                {
                    ShakeCards(mTouchingCards);
                }
            }
            else
            {
                OnDeck0Clicked();
            }
        }
        // Cleared on every path past the guards. The move-back and shake paths copy the list
        // before this clear.
        mTouchingCards.Clear();
        print("clear touching cards");
    }

    private bool HasReachedDeckTraverseLimit()
    {
        // A negative limit means no limit. Otherwise this is true when one more traversal would
        // reach the limit: with limit 3, recycles are allowed at counts 0 and 1, and at count 2
        // the deck is banned, so the deck is gone through 3 times.
        return mDeckTraverseLimit >= 0 && mDeckTraverseCount + 1 == mDeckTraverseLimit;
    }

    private void OnDeck0Clicked()
    {
        print("click deck");
        // With both deck columns empty a click does nothing.
        if (this[ContainerType.DECK][0].Count + this[ContainerType.DECK][1].Count  == 0)
        {
            print("no cards at deck");
            return;
        }

        #region 移除拖动正确卡牌遮罩效果
        var deck       = this[ContainerType.DECK];
        if (deck[1].Count > 0)
        {
            // The current column 1 top is about to be covered, so a shaking top card is stopped
            // and put back down first.
            var lastDeck1Card = GetGameObjectWithCardId(deck[1][deck[1].Count - 1].id).GetComponent<CardController>();
            if (lastDeck1Card.isShaking)
            {
                lastDeck1Card.GetComponent<Animator>().Play("Idle");
                PutDownCards(new List<GameObject> {lastDeck1Card.gameObject});
            }
        }
        #endregion

        #region 获取右边堆牌数量
        var deck0Position = new ColumnPosition(ContainerType.DECK, 0);
        int rightCount;
        // rightCount 0 means a recycle. Otherwise it is the draw count, capped by what column 0
        // holds: 2 cards left with draw 3 gives 2.
        if (deck[0].Count == 0)
        {
            rightCount = 0;
        }
        else
        {
            rightCount = Mathf.Min(this[deck0Position].Count, mMaxDrawCount);    
        }
        #endregion

        // Recycle refused once the traverse limit is reached; drawing from a non-empty column 0 is
        // still allowed.
        if (rightCount == 0 && HasReachedDeckTraverseLimit())
        {
            // no cards remained in deck[0], and no more recycle is allowed.
            print("deck traverse limited");
            return;
        }
        print("draw cards count == "+ rightCount);

        // The DRAW operation is pushed only after the animation ends, with the same count, so undo
        // moves back exactly those cards.
        mIsRunningAnimate = true;
        FireEvent(EventType.DrawCardBegin, new DrawData(rightCount));
        Draw(rightCount, false, () =>
                                {
                                    mIsRunningAnimate = false;
                                    mHistoryOperations.Push(new Operation(Operation.Type.DRAW, new DrawData(rightCount)));
                                    FireEvent(EventType.DrawCardEnd, new DrawData(rightCount));
                                });
    }

    /// <summary>
    /// Read by GenerateHints: a non-zero count stops a tableau card from being hinted again.
    /// </summary>
    public int GetConcatCount(int cardId)
    {
        return mCardConcatTimes[cardId];
    }

    public void UndoOperation()
    {
        StopHintingAnimate();
        // Reverts the newest operation. Stored positions stay valid only because operations are
        // undone in the reverse order of being done.
        if (mHistoryOperations.Count > 0)
        {
            var operation = mHistoryOperations.Peek();
            mHistoryOperations.Pop();
            print("undo operation == " + operation);
            switch (operation.type)
            {
                case Operation.Type.CONCAT:
                {
                    var data = operation.data as MoveData;
                    mIsRunningAnimate = true;
                    Move(data.fromPosition, data.toPosition, true, () =>
                                                                   {
                                                                       mIsRunningAnimate = false;
                                                                       FireEvent(EventType.UndoConcatCard, data);
                                                                   });
                    break;
                }
                case Operation.Type.CONCAT_REVEAL:
                {
                    var data = operation.data as MoveData;
                    // The card the move revealed sat one row below the run's original row. It is
                    // turned back first and the run is moved onto it afterwards, the reverse of
                    // the forward order.
                    var positionToReveal = new CardPosition(data.fromPosition.containerType, data.fromPosition.col,
                                                            data.fromPosition.row - 1);
                    mIsRunningAnimate = true;
                    // Flip builds the same flip action whatever isReversed is.
                    Flip(positionToReveal, true, () =>
                                                 {
                                                     FireEvent(EventType.UndoRevealCard, positionToReveal);
                                                     Move(data.fromPosition, data.toPosition, true, () =>
                                                                                                    {
                                                                                                        mIsRunningAnimate = false;
                                                                                                        FireEvent(EventType.UndoConcatCard, data);
                                                                                                    });
                                                 });
                    break;
                }
                case Operation.Type.DRAW:
                {
                    var data = operation.data as DrawData;
                    mIsRunningAnimate = true;
                    // Draw with isReversed moves the same number of cards back to column 0, or
                    // undoes a recycle when the count is 0.
                    Draw(data.drawCount, true, () =>
                                               {
                                                   mIsRunningAnimate = false;
                                                   FireEvent(EventType.UndoDrawCard, data);
                                               });
                    break;
                }
            }
        }
    }

    private void AnimateHintMove(MoveData moveData, Action doneCallback = null)
    {
        // Shows a hint by flying sprite copies, so the real cards never move. To find target
        // positions it briefly applies the move to the model, reads the positions, and restores
        // the model before returning; the tweens run afterwards on the copies only.
        var cardList = RetrieveCardList(moveData.fromPosition);
        mHintObjects = new List<GameObject>();
        for (int i = 0; i < cardList.Count; i++)
        {
            var duplicateObj = new GameObject();
            duplicateObj.transform.parent = transform;
            var srcCardObj   = GetGameObjectWithCardId(cardList[i].id);
            duplicateObj.AddComponent<SpriteRenderer>();
            duplicateObj.GetComponent<SpriteRenderer>().sprite    = srcCardObj.GetComponent<CardController>().spriteRenderer.sprite;
            duplicateObj.GetComponent<SpriteRenderer>().sortingLayerName = "PokerCards";
            duplicateObj.transform.position = srcCardObj.transform.position;
            mHintObjects.Add(duplicateObj);
        }
        TakeUpCards(mHintObjects);
        var selectedHighlight = FrameHintCard.CreateGameObject(mHintObjects);
        // The frame is parented to the first copy, so it moves with it and is destroyed with it.
        selectedHighlight.transform.parent = mHintObjects[0].transform;

        var fromCards = this[new ColumnPosition(moveData.fromPosition)];
        var toCards = this[new ColumnPosition(moveData.toPosition)];
        // cardList runs from fromPosition up to the column top, so removing the last
        // cardList.Count cards takes exactly those cards off.
        toCards.AddRange(cardList);
        fromCards.RemoveRange(fromCards.Count - cardList.Count, cardList.Count);
        TakeUpCards(mHintObjects);

        CardPosition position;
        Vector3      targetPosition;
        var actions = new List<ActionRun>();
        for (int i = 0; i < cardList.Count; i++)
        {
            position       = GetCardPositionById(cardList[i].id);
            targetPosition = GetCardTargetWorldPosition(position);
            // Keeps each copy's lifted z so the copies stay in front during the flight.
            targetPosition = new Vector3(targetPosition.x, targetPosition.y, mHintObjects[i].transform.position.z);
            var moveTime = Vector3.Distance(mHintObjects[i].transform.position, targetPosition) / kMoveHintCardsSpeed;
            actions.Add(new ActionRunMoveTo(this, mHintObjects[i].transform, targetPosition, moveTime));
        }
        var afterDoneAction = new ActionRunCallFunc(this, () =>
                                                          {
                                                              DestroyObjectsAndClear(mHintObjects);
                                                              mRunningHintAnimate = null;
                                                              if (doneCallback != null)
                                                              {
                                                                  doneCallback();
                                                              }
                                                          });
        // Fly all copies, hold 0.5, then destroy them and call doneCallback; mRunningHintAnimate
        // is cleared in that last step.
        mRunningHintAnimate = new ActionRunSequence(this,
                                                    new ActionRunSpawn(this, actions), new ActionRunWait(this, .5f), afterDoneAction);
        mRunningHintAnimate.Run();

        // The model is restored synchronously here, so game state never holds the hinted move.
        fromCards.AddRange(cardList);
        toCards.RemoveRange(toCards.Count - cardList.Count, cardList.Count);
    }

    private void AnimateHintDraw(DrawData drawData, Action doneCallback = null)
    {
        // A draw count of 0 hints a recycle by blinking a frame twice on deck column 0's base.
        // Otherwise a copy of the top column 0 card flies to column 1's base in 0.3.
        if (drawData.drawCount == 0)
        {
            var deck0Obj = FrameHintCard.CreateGameObject(new List<GameObject>
                            {
                                GetGameObjectAtColBase(new ColumnPosition(ContainerType.DECK, 0)),
                            });
            mHintObjects.Add(deck0Obj);
            mRunningHintAnimate = new ActionRunSequence(this, 
                                                        deck0Obj.GetComponent<FrameHintCard>().CreateFadeInOutAction(2, 0.8f),
                                                        new ActionRunCallFunc(this, () =>
                                                                                    {
                                                                                        mRunningHintAnimate = null;
                                                                                        DestroyObjectsAndClear(mHintObjects);
                                                                                        if (doneCallback != null)
                                                                                        {
                                                                                            doneCallback();
                                                                                        }
                                                                                    }));
            mRunningHintAnimate.Run();
        }
        else
        {
            var cardList = GetGameObjectListFromPos(new CardPosition(ContainerType.DECK, 0, 0));
            var duplicateObj = new GameObject();
            duplicateObj.transform.parent = transform;
            duplicateObj.AddComponent<SpriteRenderer>();
            duplicateObj.GetComponent<SpriteRenderer>().sprite =
                cardList[cardList.Count - 1].GetComponent<CardController>().spriteRenderer.sprite;
            duplicateObj.GetComponent<SpriteRenderer>().sortingLayerName = "PokerCards";
            duplicateObj.transform.position = cardList[cardList.Count - 1].transform.position;
            var duplicateObjList = new List<GameObject>();
            duplicateObjList.Add(duplicateObj);
            TakeUpCards(duplicateObjList);

            var highlight = FrameHintCard.CreateGameObject(duplicateObjList);
            highlight.transform.parent = duplicateObjList[0].transform;
            mHintObjects.Add(duplicateObjList[0]);
            var deck1Obj = GetGameObjectAtColBase(new ColumnPosition(ContainerType.DECK, 1));
            var actionMove = new ActionRunMoveTo(this, duplicateObjList[0].transform,
                                   new Vector3(deck1Obj.transform.position.x, deck1Obj.transform.position.y,
                                               duplicateObjList[0].transform.position.z), 0.3f);
            mRunningHintAnimate = new ActionRunSequence(this,
                                       actionMove, new ActionRunWait(this, .5f),
                                       new ActionRunCallFunc(this, () =>
                                                                   {
                                                                       mRunningHintAnimate = null;
                                                                       DestroyObjectsAndClear(mHintObjects);
                                                                       if (doneCallback != null)
                                                                       {
                                                                           doneCallback();
                                                                       }
                                                                   }));
            mRunningHintAnimate.Run();
        }
    }

    private void DestroyObjectsAndClear(List<GameObject> objList)
    {
        // Destroys the objects rather than pooling them, then empties the same list the caller
        // passed.
        foreach (var hintObject in objList)
        {
            Destroy(hintObject);
        }
        objList.Clear();
    }

    private void ShakeCards(List<GameObject> cards)
    {
        // Lifts a copied list, shakes every touched card, and puts all of them down when the last
        // shake finishes. The copy keeps the cards after OnCardDragEnded clears mTouchingCards.
        var cardsToShake = new List<GameObject>(cards);
        TakeUpCards(cardsToShake);
        int counter=0;
        foreach (var card in mTouchingCards)
        {
            card.GetComponent<CardController>().Shake(() =>
                                                      {
                                                          counter++;
                                                          if (counter == cardsToShake.Count)
                                                          {
                                                              PutDownCards(cardsToShake);
                                                          }
                                                      });
        }

        SoundManager.GetInstance().PlayAudio(6, "auto_move_fail");
    }

    /// <summary>
    /// 开始定时器
    /// </summary>
    public void CountDownAutoHint()
    {
        // Only with the auto_hint pref on. It restarts a repeating cycle: wait 10, show a hint,
        // and when that hint finishes show a second one after 0.5. Calling it again replaces any
        // running timers.
        if (Prefs.Instance.GetBool("auto_hint"))
        {
            //停止
            CancelAutoHint();
            var actionWait = new ActionRunWait(this, 10);
            var actionCall = new ActionRunCallFunc(this, () =>
                                                         {
                                                             //执行显示动画
                                                             GiveHint(() =>
                                                                      {
                                                                          var actionWait2 = new ActionRunWait(this, .5f);
                                                                          var actionCall2 = new ActionRunCallFunc(this, () =>
                                                                                                                        {
                                                                                                                            GiveHint();
                                                                                                                        });
                                                                          mCountDownToAutoHintVice = new ActionRunSequence(this, actionWait2, actionCall2);
                                                                          mCountDownToAutoHintVice.Run();
                                                                      });
                                                         });
            mCountDownToAutoHint = new ActionRunRepeat(this, new ActionRunSequence(this, actionWait, actionCall), -1);
            mCountDownToAutoHint.Run();
        }
    }

    private void StopHintingAnimate()
    {
        // Stops the hint animation, if any, and destroys its copies; the hint's doneCallback is
        // not called on this path.
        if (mRunningHintAnimate != null)
        {
            mRunningHintAnimate.Stop();
            mRunningHintAnimate = null;
            DestroyObjectsAndClear(mHintObjects);
        }
    }

    public void CancelAutoHint()
    {
        // Stops both auto-hint timers; does nothing when they are already null.
        if (mCountDownToAutoHint != null)
        {
            mCountDownToAutoHint.Stop();
            mCountDownToAutoHint = null;
        }
        if (mCountDownToAutoHintVice != null)
        {
            mCountDownToAutoHintVice.Stop();
            mCountDownToAutoHintVice = null;
        }
    }

    public bool GiveHint(Action doneCallback = null)
    {
        // Shows only the first operation GenerateHints yields: moves as a flying copy, draws and
        // recycles at the deck. Returns false and shows a message for 5 when there is no move.
        var enumer = GenerateHints().GetEnumerator();
        if (enumer.MoveNext())
        {
            switch (enumer.Current.type)
            {
                case Operation.Type.CONCAT:
                case Operation.Type.CONCAT_REVEAL:
                    AnimateHintMove(enumer.Current.data as MoveData, doneCallback);
                    break;
                case Operation.Type.DRAW:
                    AnimateHintDraw(enumer.Current.data as DrawData, doneCallback);
                    break;
            }
            return true;
        }
        var msg = "It's a dead end. Use magic stick instead.";
        print(msg);
        DebugUtils.ShowMsgForAWhile(msg, 5f);
        return false;
    }

    private void AttemptMove(CardPosition fromPosition, CardPosition toPosition)
    {
        // Runs a dropped move if TestMove allows it. The operation is pushed to history only in
        // the final callback, after the cards land and any reveal flip ends.
        var moveResult = TestMove(fromPosition, toPosition);
        print("move rescode = " + moveResult);
        if (moveResult == MoveResultCode.OkMove)
        {
            mIsRunningAnimate = true;
            FireEvent(EventType.ConcatCardBegin, new MoveData(fromPosition, toPosition));
            Move(fromPosition, toPosition, false, () =>
                                                  {
                                                      mIsRunningAnimate = false;
                                                      mHistoryOperations.Push(new Operation(Operation.Type.CONCAT,
                                                                                            new MoveData(fromPosition, toPosition)));
                                                      FireEvent(EventType.ConcatCardEnd, new MoveData(fromPosition, toPosition));
                                                  });
        }
        else if (moveResult == MoveResultCode.OkMoveAndReveal)
        {
            mIsRunningAnimate = true;
            FireEvent(EventType.ConcatCardAndRevealBegin, new MoveData(fromPosition, toPosition));
            Move(fromPosition, toPosition, false, () =>
                                                  {
                                                      // The card under the moved run is one row below
                                                      // where the run started.
                                                      var fromPositionReveal = new CardPosition(fromPosition.containerType, fromPosition.col, fromPosition.row - 1);
                                                      FireEvent(EventType.ConcatCardAndRevealStartReveal, new MoveData(fromPosition, toPosition));
                                                      Flip(fromPositionReveal, false, () =>
                                                                                      {
                                                                                          mIsRunningAnimate = false;
                                                                                          mHistoryOperations.Push(
                                                                                              new Operation(
                                                                                                  Operation.Type.CONCAT_REVEAL,
                                                                                                  new MoveData(
                                                                                                      fromPosition, toPosition)));
                                                                                          FireEvent(EventType.ConcatCardAndRevealEnd, new MoveData(fromPosition, toPosition));
                                                                                      });
                                                  });
        }
        else
        {
            // Every error code sends the dragged cards back.
            MoveCardsback();
        }
    }

    private MoveResultCode TestMove(CardPosition fromPosition, CardPosition toPosition,
                                    int maxCardCount = UInt16.MaxValue)
    {
        // Checks a move of the cards from fromPosition upward, at most maxCardCount of them, onto
        // toPosition's column. fromPosition must hold a card, since fromList[0] is read. Example:
        // cardNumber 5 of one color onto a top cardNumber 6 of the other color passes.
        var fromList   = RetrieveCardList(fromPosition, maxCardCount);
        var toColumn = this[new ColumnPosition(toPosition)];

        switch (toPosition.containerType)
        {
            // A card or several cards can only be moved to tableau:
            // 1.A king is moved to an empty column.
            // 2.Some cards in a column are concated to another card. The main card of these cards is one less than
            // the top card of another column, and has a different color.
            //
            // A single card can be moved to the foundation:
            // 1.An ace is moved to an empty foundation column.
            // 2.A regular card is concated to the next lower card with the same suit.
            //
            // No card can be concated to deck.


            //这个是向展示区添加卡牌的规则
            case ContainerType.TABLEAU:
            {
                if (toColumn.Count == 0)
                {
                    if (fromList[0].cardNumber != 12) // top card of fromList is a king
                    {
                        return MoveResultCode.ErrorNonKingToFree;
                    }
                }
                else
                {
                    // Only the lowest moved card is compared with the target's top; the run above
                    // it is not checked here.
                    if (fromList[0].suitColor == toColumn[toColumn.Count - 1].suitColor)
                    {
                        return MoveResultCode.ErrorSameColor;
                    }
                    if (fromList[0].cardNumber + 1 != toColumn[toColumn.Count - 1].cardNumber)
                    {
                        return MoveResultCode.ErrorValueUnordered;
                    }
                }
                break;
            }
            case ContainerType.DECK:
                return MoveResultCode.ErrorCardToDeck;
            default: // 这个是往FOUNDATION目标添加卡牌的规则
            {
                // The foundation takes one card at a time: cardNumber 0 on an empty column, or the
                // next number of the same suit on a non-empty one.
                if (fromList.Count > 1)
                {
                    return MoveResultCode.ErrorTooManyCardToFoundation;
                }
                if (toColumn.Count == 0)
                {
                    if (fromList[0].cardNumber != 0)
                    {
                        return MoveResultCode.ErrorNonAceToFoundation;
                    }
                }
                else
                {
                    if (toColumn[toColumn.Count - 1].suit != fromList[0].suit)
                    {
                        return MoveResultCode.ErrorDiffSuitToFoundation;
                    }
                    if (toColumn[toColumn.Count - 1].cardNumber + 1 != fromList[0].cardNumber)
                    {
                        return MoveResultCode.ErrorUnorderedToFoundation;
                    }
                }
                break;
            }
        }

        // For a tableau source, a face-down card right below the run means the move also reveals
        // it. belowPos has row -1 when row is 0, but the && order stops it from being read.
        var needReveal = fromPosition.row > 0;
        var belowPos   = new CardPosition(fromPosition.containerType, fromPosition.col, fromPosition.row - 1);
        if (fromPosition.containerType == ContainerType.TABLEAU && needReveal && !this[belowPos].frontIsShown)
        {
            return MoveResultCode.OkMoveAndReveal;
        }
        return MoveResultCode.OkMove;
    }

    private GameObject FindNearestOverlappedObjBelow(GameObject card)
    {
        // Picks the drop target for a released card. Among the candidates from
        // GetTestOverlappedObjects, it keeps those whose 2D collider rectangle overlaps the card's
        // and that lie in a different column. The nearest in x and y wins, ties keeping the
        // earlier one.
        GameObject nearestObj = null;
        var cardCtrl = card.GetComponent<CardController>();
        var cardColl = card.GetComponent<Collider2D>();
        var cardColP = new ColumnPosition(GetCardPositionById(cardCtrl.data.id));
        var others   = GetTestOverlappedObjects(cardCtrl);
        foreach (var otherObject in others)
        {
            var otherColl = otherObject.GetComponent<Collider2D>();
            var otherCard = otherObject.GetComponent<CardController>();
            var otherColP = otherCard ? new ColumnPosition(GetCardPositionById(otherCard.data.id)) : GetCardBaseColPosition(otherObject);
            if (IsOverlapped(cardColl, otherColl) && cardColP != otherColP)
            {
                if (nearestObj == null)
                {
                    nearestObj = otherObject;
                }
                else
                {
                    var prevDist = Vector2.Distance(new Vector2(nearestObj.transform.position.x, nearestObj.transform.position.y),
                                                new Vector2(card.transform.position.x, card.transform.position.y));
                    var thisDist = Vector2.Distance(new Vector2(otherObject.transform.position.x, otherObject.transform.position.y),
                                                new Vector2(card.transform.position.x, card.transform.position.y));
                    if (prevDist > thisDist)
                    {
                        nearestObj = otherObject;
                    }
                }
            }
        }
        return nearestObj;
    }

    private bool IsOverlapped(Collider2D coll1, Collider2D coll2)
    {
        // Overlap test on x and y only; building Rects from the bounds drops z.
        var bounds1 = coll1.bounds;
        var bounds2 = coll2.bounds;
        var rect1   = new Rect(bounds1.center, bounds1.size);
        var rect2   = new Rect(bounds2.center, bounds2.size);
        return rect1.Overlaps(rect2);
    }

    private GameObject[] GetTestOverlappedObjects(CardController card)
    {
        // One candidate per tableau and foundation column: its top card, or its base when empty.
        // Deck columns are never candidates, so nothing can be dropped on the deck.
        var tableauArraySize   = this[ContainerType.TABLEAU].Length;
        var foundationArraySize= this[ContainerType.FOUNDATION].Length;
        var retval = new GameObject[tableauArraySize + foundationArraySize];
        var index  = 0;
        for (var i = 0; i < tableauArraySize; i++)
        {
            var col = this[ContainerType.TABLEAU][i];
            if (col.Count > 0)
            {
                var modelTopCard = col[col.Count - 1];
                retval[index++]    = GetGameObjectWithCardId(modelTopCard.id);
            }
            else
            {
                retval[index++]    = GetGameObjectAtColBase(new ColumnPosition(ContainerType.TABLEAU, i));
            }
        }

        for (int i = 0; i < foundationArraySize; i++)
        {
            var col = mCards[(int)ContainerType.FOUNDATION][i];
            if (col.Count > 0)
            {
                var modelTopCard = col[col.Count - 1];
                retval[index++] = GetGameObjectWithCardId(modelTopCard.id);
            }
            else
            {
                retval[index++] = GetGameObjectAtColBase(new ColumnPosition(ContainerType.FOUNDATION, i));
            }
        }
        return retval;
    }

    private Operation GenerateCollectOp()
    {
        // Picks the next auto-collect step in this order: a tableau top card to the foundation,
        // then a deck card to the foundation, then a deck card to the tableau. A deck card that
        // isn't the current column 1 top turns into a DRAW (count 0 is a recycle) toward it. Null
        // means no step.
        var tableau   = this[ContainerType.TABLEAU];
        var deck      = this[ContainerType.DECK];

        for (int col = 0; col < tableau.Length; col++)
        {
            var row = tableau[col].Count - 1;
            if (row >= 0)
            {
                var pos = new CardPosition(ContainerType.TABLEAU, col, row);
                var op  = TryGenerateConcatOperation(pos, ContainerType.FOUNDATION);
                if (op!=null)
                {
                    return op;
                }
            }
        }

        var oprandsIter1 = GetValidOprandsFromDeck().GetEnumerator();
        while (oprandsIter1.MoveNext())
        {
            var position = GetCardPositionById(oprandsIter1.Current);
            var op       = TryGenerateConcatOperation(position, ContainerType.FOUNDATION, 1);
            if (op != null)
            {
                if (position.col == 1 && position.row == deck[position.col].Count - 1)
                {
                    return op;
                }
                // E.g. 5 cards in column 0 with draw 3 gives a DRAW of 3; an empty column 0 gives
                // 0, a recycle.
                return new Operation(Operation.Type.DRAW, new DrawData(deck[0].Count == 0 ? 0 : Math.Min(maxDrawCount, deck[0].Count)));
            }
        }

        // A fresh enumerator, because the first one is used up.
        oprandsIter1 = GetValidOprandsFromDeck().GetEnumerator();
        while (oprandsIter1.MoveNext())
        {
            var position = GetCardPositionById(oprandsIter1.Current);
            var op       = TryGenerateConcatOperation(position, ContainerType.TABLEAU, 1);
            if (op != null)
            {
                if (position.col == 1 && position.row == deck[position.col].Count - 1)
                {
                    return op;
                }
                return new Operation(Operation.Type.DRAW, new DrawData(deck[0].Count == 0 ? 0 : Math.Min(maxDrawCount, deck[0].Count)));
            }
        }

        return null;
    }

    private void CollectLoop()
    {
        // Runs one collect step and calls itself from that step's done callback until the
        // foundation is full or no step is found. Each step is pushed to history. ConcatCardBegin
        // receives the Operation here rather than MoveData, and only CONCAT and DRAW steps are
        // run.
        if (!isFinished)
        {
            var op = GenerateCollectOp();
            if (op != null)
            {
                switch (op.type)
                {
                    case Operation.Type.CONCAT:
                    {
                        var data = op.data as MoveData;
                        mIsRunningAnimate = true;
                        FireEvent(EventType.ConcatCardBegin, op);
                        Move(data.fromPosition, data.toPosition, false, () =>
                                                                        {
                                                                            mIsRunningAnimate = false;
                                                                            mHistoryOperations.Push(op);
                                                                            FireEvent(EventType.ConcatCardEnd, data);
                                                                            CollectLoop();
                                                                        });
                        break;
                    }
                    case Operation.Type.DRAW:
                    {
                        var data = op.data as DrawData;
                        mIsRunningAnimate = true;
                        FireEvent(EventType.DrawCardBegin, data);
                        Draw(data.drawCount, false, () =>
                                                    {
                                                        mIsRunningAnimate = false;
                                                        mHistoryOperations.Push(op);
                                                        FireEvent(EventType.DrawCardEnd, data);
                                                        CollectLoop();
                                                    });
                        break;
                    }
                }
            }
        }
    }

    public void AutoCollect()
    {
        // Sets AutoCollecting and starts CollectLoop; the state is not set back when the chain
        // ends.
        StopHintingAnimate();
        mCurrentState = State.AutoCollecting;
        CollectLoop();
    }

    private Vector3 GetHitPoint(CardPosition cardPos, GameObject cardObj)
    {
        // Point the magic stick flies to, at z takenUpCardPositionZ. Tableau: centred in x, half a
        // card up minus half a back step, the strip a covering card leaves visible. It is called
        // after the card left the model, so elsewhere Count+1 is the count before removal: a card
        // among the old top three that wasn't the top is hit at its left visible strip, any other
        // at its centre.
        var sprite     = cardObj.GetComponent<CardController>().spriteRenderer;
        var posOffset  = cardObj.transform.position;
        var dimension  = sprite.size;
        if (cardPos.containerType == ContainerType.TABLEAU)
        {
            return new Vector3(posOffset.x, posOffset.y + dimension.y * 0.5f - tableauVertPaddingBack * 0.5f, takenUpCardPositionZ);
        }
        else
        {
            var container = this[cardPos.containerType];
            if (cardPos.col == 0)
            {
                return new Vector3(posOffset.x, posOffset.y, takenUpCardPositionZ);
            }
            else
            {
                if (cardPos.row < container[cardPos.col].Count && cardPos.row >= container[cardPos.col].Count + 1 - mFrontFacingCardAtDeckCount)
                {
                    return new Vector3(posOffset.x - dimension.x * 0.5f + deckHorzPadding * 0.5f, posOffset.y, takenUpCardPositionZ);
                }
                else
                {
                    return new Vector3(posOffset.x, posOffset.y, takenUpCardPositionZ);
                }
            }
        }
    }

    /// <summary>
    /// 使用魔法棒
    /// </summary>
    /// <param name="cheatWin"></param>
    public void UseMagicStick(bool cheatWin = false)
    {
        // Moves one card straight to the foundation whatever lies above it. Among tableau cards
        // that are face down (any tableau card with cheatWin) and fit a foundation column, it
        // takes the lowest cardNumber. If none fits, it takes the last fitting deck card in
        // column-then-row order. The model changes at once; the stick and card animate afterwards.
        StopHintingAnimate();
        var tableau = this[ContainerType.TABLEAU];
        var deck = this[ContainerType.DECK];

        CardPosition? cheatOriginPosition = null;
        CardPosition? cheatTargetPosition = null;

        for (int cheatColIndex = 0; cheatColIndex < tableau.Length; cheatColIndex++)
        {
            for (int row = 0; row < tableau[cheatColIndex].Count; row++)
            {
                if (cheatWin || !tableau[cheatColIndex][row].frontIsShown)
                {
                    var myPosition = new CardPosition(ContainerType.TABLEAU, cheatColIndex, row);
                    var generatedOp = TryGenerateConcatOperation(myPosition, ContainerType.FOUNDATION, 1);
                    if (generatedOp != null)
                    {
                        // The strict > keeps the earliest column and row among equal card numbers.
                        if (cheatOriginPosition == null || this[cheatOriginPosition.Value].cardNumber > tableau[cheatColIndex][row].cardNumber)
                        {
                            cheatOriginPosition = new CardPosition(ContainerType.TABLEAU, cheatColIndex, row);
                            cheatTargetPosition = (generatedOp.data as MoveData).toPosition;
                        }
                    }
                }
            }
        }

        // if no tableau card qualifies, tries deck cards
        if (cheatOriginPosition == null)
        {
            // No comparison here, so a later fitting deck card replaces an earlier one.
            for (int cheatColIndex = 0; cheatColIndex < deck.Length; cheatColIndex++)
            {
                for (int row = 0; row < deck[cheatColIndex].Count; row++)
                {
                    var myPosition = new CardPosition(ContainerType.DECK, cheatColIndex, row);
                    var generatedOp = TryGenerateConcatOperation(myPosition, ContainerType.FOUNDATION, 1);
                    if (generatedOp != null)
                    {
                        cheatOriginPosition = new CardPosition(ContainerType.DECK, cheatColIndex, row);
                        cheatTargetPosition = (generatedOp.data as MoveData).toPosition;
                    }
                }

            }
        }

        if (cheatOriginPosition!=null && cheatTargetPosition!=null)
        {
            // Adding to the foundation first makes cheatTargetPosition (row = old count) name the
            // moved card. Removing from the middle of the origin column shifts the cards above
            // down one row, and FixCol lays them out at the end.
            this[cheatTargetPosition.Value.containerType][cheatTargetPosition.Value.col].Add(this[cheatOriginPosition.Value]);
            this[cheatOriginPosition.Value.containerType][cheatOriginPosition.Value.col].RemoveAt(cheatOriginPosition.Value.row);

            var cardObj = GetGameObjectWithCardId(this[cheatTargetPosition.Value].id);
            var stickButtonName = mLeftHand ? "ButtonMagicStickLeft" : "ButtonMagicStick";
            var stickWorldPosition = GameObject.Find(stickButtonName).transform.position;
            stickWorldPosition = new Vector3(stickWorldPosition.x, stickWorldPosition.y, -5);
            var stickOffset = new Vector3((mLeftHand ? -1:1) * 1.8f, -0.25f, 0);
            var magicHoverObj     = ObjectPool.Instance.GetObject(MS_IN_PREFAB_PATH);
            magicHoverObj.transform.position    = stickWorldPosition;
            magicHoverObj.SetActive(true);
            var particleSysyem = magicHoverObj.GetComponent<ParticleSystem>();
            // The hover effect returns to the pool after its duration plus the longest particle
            // lifetime.
            StartCoroutine(ScheduleRecycle(MS_IN_PREFAB_PATH, magicHoverObj, particleSysyem.main.duration + particleSysyem.main.startLifetime.constantMax));

            usingMagicStick = ObjectPool.Instance.GetObject(MS_PREFAB_PATH);
            usingMagicStick.transform.position = stickWorldPosition + stickOffset;
            var actionFadeIn = new ActionRunWait(this, .15f);
            // Left-hand mode mirrors the stick by negating its x scale.
            if (mLeftHand)
            {
                var scale = usingMagicStick.transform.localScale;
                scale.x = scale.x * (-1);
                usingMagicStick.transform.localScale = scale;
            }
            //FadeIn
            actionFadeIn.doneCallback = a => usingMagicStick.SetActive(true);
            //魔法棒叶移动
            var hitPoint = GetHitPoint(cheatOriginPosition.Value, cardObj);
            usingStickMovePath = new GameObject("BezierSpline");
            var bspline = usingStickMovePath.AddComponent<BezierSpline>();
            bspline.Reset();
            // Cubic path from the stick to the hit point. The two inner points are fixed world
            // points, mirrored in x by hand mode and placed at the hit point's z.
            bspline.SetControlPoint(0, stickWorldPosition + stickOffset);
            bspline.SetControlPoint(3, hitPoint);
            //判断是左手机还是右手机
            if (mLeftHand)
            {
                bspline.SetControlPoint(1, new Vector3(.5f, -5.5f, hitPoint.z));
                bspline.SetControlPoint(2, new Vector3(2, 0, hitPoint.z));
            }
            else
            {
                bspline.SetControlPoint(1, new Vector3(-.5f, -5.5f, hitPoint.z));
                bspline.SetControlPoint(2, new Vector3(-2, 0, hitPoint.z));
            }

            // cheatWin shortens the flight, the pause and the card move to 0.1 each.
            var actionMoveTo = new ActionRunMoveTo(this, usingMagicStick.transform, hitPoint, cheatWin ? 0.1f : 1);
            actionMoveTo.interpolator = Mathfx.Hermite;
            actionMoveTo.path         = bspline;

            // When the stick arrives, its path object is destroyed and the DragonBones animation
            // ms2 is faded in.
            actionMoveTo.doneCallback = (a) =>
                                            {
                                                Destroy(usingStickMovePath);
                                                usingStickMovePath = null;
                                                var usingMagicStickArmatureComp = usingMagicStick.GetComponent<UnityArmatureComponent>();
                                                usingMagicStickArmatureComp.animation.FadeIn("ms2", -1, -1, 0, null, AnimationFadeOutMode.SameLayerAndGroup, false, true, true, true);
                                            };
            //棒子攻击后停③
            var actionStickStop = new ActionRunWait(this, cheatWin ? 0.1f : 0.2f);
            //棒子攻击后本身反转
            var actionFlip = cardObj.GetComponent<CardController>().CreateFlipAction(false, 0.25f);
            //移动
            var targetPos  = GetCardTargetWorldPosition(cheatTargetPosition.Value);
            var moveTime   = Vector3.Distance(cardObj.transform.position, targetPos) / kMoveMagicStickCardsSpeed;
            var actionMove = new ActionRunMoveTo(this, cardObj.transform, targetPos, cheatWin ? 0.1f : moveTime);
            var cardList   = new List<GameObject> { cardObj };
            // The card is lifted while it flies and snapped to its foundation slot when it lands.
            actionMove.startCallback = a => TakeUpCards(cardList);
            actionMove.doneCallback  = a => PutDownCards(cardList);


            var allStick = new ActionRun[]{ actionFadeIn, actionMoveTo, actionStickStop, actionMove};
            var allStickFlip = new ActionRun[] { actionFadeIn, actionMoveTo, actionStickStop, actionFlip, actionMove };

            ActionRun action;
            // A face-down origin card gets the flip step between the hit and the move.
            if (cardObj.GetComponent<CardController>().frontShown)
            {
                action = new ActionRunSequence(this, allStick);
            }
            else
            {
                action = new ActionRunSequence(this, allStickFlip);
            }
            action.Run();
            mIsRunningAnimate = true;
            FireEvent(EventType.ConcatCardUsingMagicStickBegin, cheatOriginPosition.Value);
            // At the end the out effect plays at the stick's start point, the stick returns to the
            // pool, input is released, and the origin column is re-laid from row 0.
            action.doneCallback = (a) =>
                            {
                                var magicHoverOutObj = ObjectPool.Instance.GetObject(MS_OUT_PREFAB_PATH);
                                magicHoverOutObj.transform.position = usingMagicStick.transform.position - stickOffset;
                                magicHoverOutObj.SetActive(true);
                                var particleSysyemOutObj = magicHoverOutObj.GetComponent<ParticleSystem>();
                                StartCoroutine(ScheduleRecycle(MS_OUT_PREFAB_PATH, magicHoverOutObj, particleSysyemOutObj.main.startLifetime.constantMax + 
                                 particleSysyemOutObj.main.duration));

                                usingMagicStick.SetActive(false);
                                ObjectPool.Instance.RecycleObject(MS_PREFAB_PATH,usingMagicStick);
                                usingMagicStick = null;
                                mIsRunningAnimate = false;
                                FixCol(new ColumnPosition(cheatOriginPosition.Value), 0);
                                FireEvent(EventType.ConcatCardUsingMagicStickEnd, cheatOriginPosition.Value);
                            };
            // History is cleared because this move is never pushed, and earlier stored positions
            // may no longer match the model.
            mHistoryOperations.Clear();
        }
        // Usage is tracked only for real uses, not for cheatWin.
        if (!cheatWin)
        {
            AppUtils.UACTrackEvent("solitaire_items_use", 3);
        }
    }

    /// <summary>
    /// 当触摸到一张或者多张卡牌的时候拎起卡牌，使其展示在最上方
    /// </summary>
    /// <param name="cards"></param>
    private void TakeUpCards(List<GameObject> cards)
    {
        // List index i gets z takenUpCardPositionZ - i*0.02, so each later card in the list sits
        // in front of the earlier ones.
        for (var i = 0; i < cards.Count; i++)
        {
            cards[i].transform.position = new Vector3(cards[i].transform.position.x, cards[i].transform.position.y,
                                                      takenUpCardPositionZ - i * mCardThickness);
        }
    }

    /// <summary>
    /// 把卡牌放下去，卡牌的深度发生变化
    /// </summary>
    /// <param name="cards"></param>
    private void PutDownCards(List<GameObject> cards)
    {
        // Snaps each card to its model position, which also drops any lifted z.
        for (var i = 0; i < cards.Count; i++)
        {
            var position = GetCardPositionById(cards[i].GetComponent<CardController>().data.id);
            cards[i].transform.position = GetCardTargetWorldPosition(position);
        }
    }
    
    /// <summary>
    /// 修正一列中卡牌的位置
    /// </summary>
    /// <param name="col"></param>
    /// <param name="minRow"></param>
    /// <param name="maxRow"></param>
    private void FixCol(ColumnPosition col, int minRow, int maxRow = Byte.MaxValue)
    {
        var posList = this[col];
        // Tweens rows minRow..maxRow (inclusive, capped by the column size) to their model
        // positions at kFixColSpeed; the Byte default covers the whole column. Nothing reports
        // when it is done.
        for (int i = minRow; i < posList.Count && i <= maxRow; i++)
        {
            var targetPos  = new CardPosition(col.containerType, col.col, i);
            var targetObj  = GetGameObjectWithCardId(this[targetPos].id);

            var targetPosition = GetCardTargetWorldPosition(targetPos);
            var moveTime = Vector3.Distance(targetObj.transform.position, targetPosition) / kFixColSpeed;
            var actionMove = new ActionRunMoveTo(this, targetObj.transform, targetPosition, moveTime);
            actionMove.Run();
        }
    }

    private void Draw(int drawCount, bool isReversed = false, Action animDoneCallback = null)
    {
        // Moves deck cards between columns 0 and 1 in the model, then animates them; drawCount 0
        // is a recycle. At least one card must move, since animDoneCallback fires only from the
        // last tween's done callback.
        print("draw count == "+ drawCount + " reversed = "+ isReversed);
        // Recycles count toward the traverse limit; undoing one gives it back.
        if (drawCount==0)
        {
            mDeckTraverseCount += isReversed ? -1 : 1;
        }

        int fromCol, toCol;
        int toCount;   // 拆分的手牌数量
        // Four cases: draw moves drawCount cards 0 to 1; recycle moves all of column 1 to 0; undo
        // draw moves drawCount cards 1 to 0; undo recycle moves all of column 0 to 1.
        if (isReversed)
        {
            if (drawCount == 0)
            {
                fromCol = 0;
                toCol   = 1;
                toCount = this[new ColumnPosition(ContainerType.DECK, 0)].Count;
            }
            else
            {
                fromCol = 1;
                toCol   = 0;
                toCount = drawCount;
            }
        }
        else
        {
            if (drawCount == 0)
            {
                fromCol = 1;
                toCol   = 0;
                toCount = this[new ColumnPosition(ContainerType.DECK, 1)].Count;
            }
            else
            {
                fromCol = 0;
                toCol   = 1;
                toCount = drawCount;
            }
        }
        var fromPos      = new CardPosition(ContainerType.DECK, fromCol, 0);
        var cardObjList  = GetGameObjectListFromPos(fromPos);
        var drawObjList  = cardObjList.GetRange(cardObjList.Count - toCount, toCount);
        drawObjList.Reverse();
        var fromCards    = mCards[(int) ContainerType.DECK][fromCol];
        var toCards      = mCards[(int) ContainerType.DECK][toCol];
        // Cards are taken off the top and reversed. Drawing 3 from column 0 [a,b,c,d,e] appends
        // e,d,c to column 1, leaving c on top; undoing takes e,d,c back reversed as c,d,e,
        // restoring the order. A recycle reverses column 1 onto column 0, so the first card drawn
        // becomes column 0's top.
        var drawCardList = fromCards.GetRange(fromCards.Count - toCount, toCount);
        drawCardList.Reverse();
        toCards.AddRange(drawCardList);
        fromCards.RemoveRange(fromCards.Count - toCount, toCount);

        var cardCount = drawObjList.Count;
        TakeUpCards(drawObjList);

        if (drawCount > 0)
        {
            // Re-lays the fan of column 1. On a draw, the cards fanned before it (rows
            // n1-cardCount-3..n1-cardCount-1) close up under the new ones; on undo, the three now
            // on top fan out again.
            var deck1Count = this[new ColumnPosition(ContainerType.DECK, 1)].Count;
            if (isReversed)
            {  
                FixCol(new ColumnPosition(ContainerType.DECK, 1), Mathf.Max(0, deck1Count - mFrontFacingCardAtDeckCount), deck1Count - 1);
            }
            else
            {
                FixCol(new ColumnPosition(ContainerType.DECK, 1), Mathf.Max(0, deck1Count - cardCount - mFrontFacingCardAtDeckCount), deck1Count - 1 - cardCount);
            }
        }

        // Toggling the shown face at the start of each tween turns drawn cards face up and
        // returned cards face down.
        ActionRun.StartCallback startCallback = action =>
                                                {
                                                    var go = (action as ActionRunMoveTo).targetComponent.gameObject;
                                                    go.GetComponent<CardController>().frontShown = !go.GetComponent<CardController>().frontShown;
                                                };
        ActionRun.DoneCallback doneCallback = action =>
                                              {
                                                  cardCount--;
                                                  if (cardCount == 0)
                                                  {
                                                      PutDownCards(drawObjList);
                                                      if (animDoneCallback != null)
                                                      {
                                                          animDoneCallback();
                                                      }
                                                  }
                                              };
        for (var i = 0; i < drawObjList.Count; i++)
        {
            var position       = GetCardPositionById(drawObjList[i].GetComponent<CardController>().data.id);
            var targetPosition = GetCardTargetWorldPosition(position);
            // Each card keeps its lifted z in flight; PutDownCards sets the real z after the last
            // one lands.
            targetPosition = new Vector3(targetPosition.x, targetPosition.y, drawObjList[i].transform.position.z);
            var moveTime   = Vector3.Distance(drawObjList[i].transform.position, targetPosition) / kDrawCardsSpeed;
            var action      = new ActionRunMoveTo(this, drawObjList[i].transform, targetPosition, moveTime);
            action.startCallback = startCallback;
            action.doneCallback  = doneCallback;
            action.Run();
        }
        // Once column 0 is empty, the deck controller shows Banned if no recycle is left and
        // Recycle otherwise. This uses the traverse count already changed by this call.
        if (this[ContainerType.DECK][0].Count == 0)
        {
            if (HasReachedDeckTraverseLimit())
            {
                deckController.state = DeckController.State.Banned;
            }
            else
            {
                deckController.state = DeckController.State.Recycle;
            }
        }
    }

    /// <summary>
    /// 卡牌翻转动画
    /// </summary>
    /// <param name="position"></param>
    /// <param name="isReversed"></param>
    /// <param name="animDoneCallback"></param>
    private void Flip(CardPosition position, bool isReversed = false, Action animDoneCallback = null)
    {
        // Animates a 0.25 flip of the card at position; isReversed only appears in the log, and
        // the model is not changed here.
        print("flip == " + position+ "  reversed = "+ isReversed);
        var cardObj = GetGameObjectWithCardId(this[position].id);
        var action  = cardObj.GetComponent<CardController>().CreateFlipAction(false, 0.25f);
        action.doneCallback = a =>
                              {
                                  if (animDoneCallback != null)
                                  {
                                      animDoneCallback();
                                  }
                              };
        action.Run();
    }

    /// <summary>
    /// 把卡牌从一个地方移动到另一个地方
    /// </summary>
    /// <param name="fromPosition"></param>
    /// <param name="toPosition"></param>
    /// <param name="isReversed"></param>
    /// <param name="animDoneCallback"></param>
    private void Move(CardPosition fromPosition, CardPosition toPosition, bool isReversed = false, Action animDoneCallback = null)
    {
        // Moves the card at the from row and everything above it to the end of the target column,
        // model first and then tweens. With isReversed the same MoveData is replayed backwards.
        // That works because fromPosition.row is still the original column's size and toPosition
        // names the moved card, which holds when undo follows reverse order.
        print("move from = "+ fromPosition + " to = "+ toPosition+ " reversed = "+ isReversed);
        //卡牌在牌桌中的移动总次数
        if (isReversed)
        {
            // The concat count belongs to the card the move started with. It sits at toPosition
            // before an undo and at fromPosition before a forward move.
            mCardConcatTimes[this[toPosition].id]--;
        }
        else
        {
            mCardConcatTimes[this[fromPosition].id]++;
        }

        int fromContainerIndexInt, toContainerIndexInt;
        int fromCol, toCol;
        int fromRow;
        if (isReversed)
        {
            fromContainerIndexInt = (int) toPosition.containerType;
            fromCol               = toPosition.col;
            fromRow               = toPosition.row;

            toContainerIndexInt = (int) fromPosition.containerType;
            toCol               = fromPosition.col;
        }
        else
        {
            fromContainerIndexInt = (int) fromPosition.containerType;
            fromCol               = fromPosition.col;
            fromRow               = fromPosition.row;
            toContainerIndexInt   = (int) toPosition.containerType;
            toCol                 = toPosition.col;
        }
        //根据点击的卡牌获取点击位置不分相对于容器的所有对象 , 从点击卡牌位置到结束
        var cardObjList     = GetGameObjectListFromPos(new CardPosition((ContainerType) fromContainerIndexInt, fromCol, 0));
        // Objects and model cards are cut at the same row, so the two lists line up card by card.
        var moveObjList     = cardObjList.GetRange(fromRow, cardObjList.Count - fromRow);

        var fromCards       = mCards[fromContainerIndexInt][fromCol];
        var toCards         = mCards[toContainerIndexInt][toCol];
        var moveCardList    = fromCards.GetRange(fromRow, fromCards.Count - fromRow);
        toCards.AddRange(moveCardList);
        fromCards.RemoveRange(fromRow, fromCards.Count - fromRow);

        TakeUpCards(moveObjList);
        var cardCount = moveObjList.Count;
        // A card leaving or returning to deck column 1 changes which three cards are fanned, so
        // rows row-3..row-1 of column 1 are re-laid.
        if (fromPosition.containerType == ContainerType.DECK)
        {
            FixCol(new ColumnPosition(ContainerType.DECK, 1), Mathf.Max(0, fromPosition.row - mFrontFacingCardAtDeckCount), fromPosition.row - 1);
        }
        ActionRun.DoneCallback doneCallback = action =>
                                              {
                                                  cardCount--;
                                                  if (cardCount == 0)
                                                  {
                                                      PutDownCards(moveObjList);
                                                      // Only forward moves onto the foundation spawn the
                                                      // landing effect, which is destroyed after its
                                                      // duration plus the longest lifetime; undo shows no
                                                      // effect.
                                                      if (!isReversed && toPosition.containerType == ContainerType.FOUNDATION)
                                                      {
                                                          var baseObj  = GetGameObjectAtColBase(new ColumnPosition(toPosition));
                                                          var effectGo = Instantiate(Resources.Load<GameObject>("Prefabs/Effects/pokereffect"), baseObj.transform.position, new Quaternion());
                                                          var ps       = effectGo.GetComponent<ParticleSystem>();
                                                          Destroy(effectGo, ps.main.duration + ps.main.startLifetime.constantMax);
                                                      }
                                                      if (animDoneCallback != null)
                                                      {
                                                          animDoneCallback();
                                                      }
                                                  }
                                              };
        for (var i = 0; i < moveObjList.Count; i++)
        {
            var position       = GetCardPositionById(moveObjList[i].GetComponent<CardController>().data.id);
            var targetPosition = GetCardTargetWorldPosition(position);
            targetPosition = new Vector3(targetPosition.x, targetPosition.y, moveObjList[i].transform.position.z);
            //时间=距离/速度
            var moveTime = Vector3.Distance(moveObjList[i].transform.position, targetPosition) / kMoveCardsSpeed;
            var action    = new ActionRunMoveTo(this, moveObjList[i].transform, targetPosition, moveTime);
            action.doneCallback = doneCallback;
            action.Run();
        }
    }

    private bool AutoMoveCard(int cardId)
    {
        // Tap-to-move. A column's top card tries the foundation first; otherwise the card and its
        // run try the tableau. The first fitting column wins. Returns true when an operation was
        // found; its animation and history push happen later.
        var position = GetCardPositionById(cardId);
        Operation autoOp = null;
        if (position.row == this[new ColumnPosition(position)].Count - 1) // at the top card of its column
        {
            autoOp = TryGenerateConcatOperation(position, ContainerType.FOUNDATION);
        }
        if (autoOp == null)
        {
            autoOp = TryGenerateConcatOperation(position, ContainerType.TABLEAU);
        }
        if (autoOp != null)
        {
            var data = autoOp.data as MoveData;
            if (this[data.fromPosition].id == cardId)
            {
                print("auto move");
                if (autoOp.type == Operation.Type.CONCAT)
                {
                    mIsRunningAnimate = true;
                    FireEvent(EventType.ConcatCardBegin, data);
                    Move(data.fromPosition, data.toPosition, false, () =>
                                                                    {
                                                                        mIsRunningAnimate = false;
                                                                        mHistoryOperations.Push(new Operation(Operation.Type.CONCAT, data));
                                                                        FireEvent(EventType.ConcatCardEnd, data);
                                                                    });
                }
                else if (autoOp.type == Operation.Type.CONCAT_REVEAL)
                {
                    mIsRunningAnimate = true;
                    FireEvent(EventType.ConcatCardAndRevealBegin, data);
                    Move(data.fromPosition, data.toPosition, false, () =>
                                                                    {
                                                                        var fromPositionReveal = new CardPosition(data.fromPosition.containerType, data.fromPosition.col, data.fromPosition.row - 1);
                                                                        FireEvent(EventType.ConcatCardAndRevealStartReveal, data);
                                                                        Flip(fromPositionReveal, false, () =>
                                                                                                        {
                                                                                                            mIsRunningAnimate = false;
                                                                                                            mHistoryOperations.Push(new Operation(Operation.Type.CONCAT_REVEAL, data));
                                                                                                            FireEvent(EventType.ConcatCardAndRevealEnd, data);
                                                                                                        });
                                                                    });
                }
            }
        }
        return autoOp != null;
    }
    /// <summary>
    /// 把卡牌移回原位
    /// </summary>
    private void MoveCardsback()
    {
        // Tweens the dragged cards back to their model slots, keeping their lifted z until
        // PutDownCards at the end. mIsRunningAnimate is set only when there are cards, so an empty
        // list can't leave it set.
        var cardCount = mTouchingCards.Count;
        var cards     = new List<GameObject>(mTouchingCards);
        if (cardCount>0)
        {
            mIsRunningAnimate = true;
        }
        ActionRun.DoneCallback doneCallback = action =>
                                              {
                                                  cardCount--;
                                                  if (cardCount == 0)
                                                  {
                                                      mIsRunningAnimate = false;
                                                      PutDownCards(cards);
                                                  }
                                              };
        for (var i = 0; i < mTouchingCards.Count; i++)
        {
            var position       = GetCardPositionById(mTouchingCards[i].GetComponent<CardController>().data.id);
            var targetPosition = GetCardTargetWorldPosition(position);
            targetPosition = new Vector3(targetPosition.x, targetPosition.y, mTouchingCards[i].transform.position.z);
            float moveTime   = Vector3.Distance(mTouchingCards[i].transform.position, targetPosition) / kMoveCardsBackSpeed;
            var action       = new ActionRunMoveTo(this, mTouchingCards[i].transform, targetPosition, moveTime);
            action.doneCallback = doneCallback;
            action.Run();
        }
    }
    
    /// <summary>
    /// 尝试生成把卡牌移动到目标容器的操作
    /// </summary>
    /// <param name="position"></param>
    /// <param name="targetContainerType"></param>
    /// <param name="maxCardCount"></param>
    /// <returns></returns>
    private Operation TryGenerateConcatOperation(CardPosition position, ContainerType targetContainerType, int maxCardCount = UInt16.MaxValue)
    {
        // Scans target columns left to right, skipping the card's own column, and tests appending
        // to each. The first OkMove or OkMoveAndReveal becomes a CONCAT or CONCAT_REVEAL
        // operation; otherwise it returns null.
        var targetContainer = this[targetContainerType];
        for (var col = 0; col < targetContainer.Length; col++)
        {
            if (position.containerType != targetContainerType || col != position.col)
            {
                var targetPosition = new CardPosition(targetContainerType,
                                                      col,
                                                      targetContainer[col].Count);
                MoveResultCode code = TestMove(position, targetPosition, maxCardCount);
                if (code == MoveResultCode.OkMove)
                {
                    return new Operation(Operation.Type.CONCAT, new MoveData(position, targetPosition));
                }
                else if (code == MoveResultCode.OkMoveAndReveal)
                {
                    return new Operation(Operation.Type.CONCAT_REVEAL, new MoveData(position, targetPosition));
                }
            }
        }
        return null;
    }
    
    /// <summary>
    /// 遍历抽牌堆里卡牌对象：获取数据
    ///  Int类型卡牌唯一标识
    /// </summary>
    /// <returns></returns>
    private IEnumerable<int> GetValidOprandsFromDeck()
    {
        // Yields ids of deck cards that can become column 1's top by drawing. The current top
        // comes first; then, unless column 0 is empty and no recycle is left, the card each
        // further draw would expose.
        var deck = this[ContainerType.DECK];

        if (deck[1].Count > 0)
        {
            yield return deck[1][deck[1].Count - 1].id;
        }

        if (deck[0].Count == 0 && HasReachedDeckTraverseLimit())
        {
            yield break;
        }
        int row;
        // Each draw exposes the lowest card it takes, so stepping down by maxDrawCount visits
        // them: a 7-card column 0 with draw 3 yields rows 4, 1 and 0.
        for (row = deck[0].Count; row != 0;)
        {
            //弹出卡牌数量
            if (row >= maxDrawCount)
            {
                row -= maxDrawCount;
            }
            else
            {
                row = 0;
            }
            yield return deck[0][row].id;
        }

        // Next come cards reached after a recycle turns column 1 over into column 0: every
        // maxDrawCount-th card from its bottom, stopping before its top. A 5-card column 1 with
        // column 0 empty and draw 3 yields row 2, which a recycle and one draw expose.
        for (row = -1;;)
        {
            row += maxDrawCount;
            if (row >= deck[1].Count - 1)
            {
                break;
            }
            yield return deck[1][row].id;
        }
        // If that stepping doesn't end exactly on column 1's top, the overshoot carries into
        // column 0 rows. With column 0 of 4, column 1 of 1 and draw 3, the step ends at 2, giving
        // row 0-2+4 = 2 of column 0.
        if (row != deck[1].Count - 1)
        {
            row = deck[1].Count - 1 - row + deck[0].Count;
            for (;row > 0; row -= maxDrawCount)
            {
                yield return deck[0][row].id;
            }
        }
    }

    /// <summary>
    /// 生成所有可用的卡牌操作
    /// </summary>
    /// <returns></returns>
    private IEnumerable<Operation> GenerateHints()
    {
        // Lazily yields hint candidates in priority order; callers take only the first. Several
        // deck cards can each yield an identical DRAW.
        var tableau    = this[ContainerType.TABLEAU];
        var deck       = this[ContainerType.DECK];

        // rule1. tableau->others
        for (var col = 0; col < tableau.Length; col++)
        {
            for (var row = 0; row < tableau[col].Count; row++)
            {
                var position                     = new CardPosition(ContainerType.TABLEAU, col, row);
                // Per column, the first face-up card from the bottom that was never moved is
                // tested with its run as a tableau move, and break ends the column after it. A
                // king at row 0 is skipped, since it could only land on another empty column;
                // skipped cards don't end the column.
                var isWholeColToOtherEmptyCol    = position.row == 0 && this[position].cardNumber == 12;
                if (!isWholeColToOtherEmptyCol && this[position].frontIsShown && GetConcatCount(this[position].id) == 0)
                {
                    var op = TryGenerateConcatOperation(position, ContainerType.TABLEAU);
                    if (op != null)
                    {
                        yield return op;
                    }
                    break;
                }
            }
        }

        // rule 2. deck->
        var oprandsIter = GetValidOprandsFromDeck().GetEnumerator();
        // Deck cards that fit the tableau: the current column 1 top as a move, any other as the
        // DRAW that works toward it.
        while (oprandsIter.MoveNext())
        {
            var position = GetCardPositionById(oprandsIter.Current);
            var op       = TryGenerateConcatOperation(position, ContainerType.TABLEAU, 1);
            if (op != null)
            {
                if (position.col == 1 && position.row == deck[position.col].Count - 1)
                {
                    yield return op;
                }
                else
                {
                    yield return new Operation(Operation.Type.DRAW, new DrawData(deck[0].Count == 0 ? 0 : Math.Min(maxDrawCount, deck[0].Count)));
                }
            }
        }
        // The same for the foundation, with a fresh enumerator since the first is used up.
        oprandsIter = GetValidOprandsFromDeck().GetEnumerator();
        while (oprandsIter.MoveNext())
        {
            var position = GetCardPositionById(oprandsIter.Current);
            var op       = TryGenerateConcatOperation(position, ContainerType.FOUNDATION, 1);
            if (op != null)
            {
                if (position.col == 1 && position.row == deck[position.col].Count - 1)
                {
                    yield return op;
                }
                else
                {
                    yield return new Operation(Operation.Type.DRAW, new DrawData(deck[0].Count == 0 ? 0 : Math.Min(maxDrawCount, deck[0].Count)));
                }
            }
        }

        // rule 3. tableau->foundation || tableau->!foundation && foundation->tableau
        for (var col = 0; col < tableau.Length; col++)
        {
            for (var row = 0; row < tableau[col].Count; row++)
            {
                var position = new CardPosition(ContainerType.TABLEAU, col, row);
                // A tableau card that fits the foundation is hinted as a move if it is its
                // column's top. Otherwise, when the card just above it is face up, the hint is to
                // move that card and its run to another tableau column, uncovering it.
                var collectOp = TryGenerateConcatOperation(position, ContainerType.FOUNDATION, 1);
                if (collectOp != null)
                {
                    if (position.row == tableau[position.col].Count - 1)
                    {
                        yield return collectOp;
                    }
                    else
                    {
                        // revealed, move is necessary for revealing card under this card
                        var lowerPosition = new CardPosition(ContainerType.TABLEAU, col, row + 1);
                        if (this[lowerPosition].frontIsShown)
                        {
                            var moveOp = TryGenerateConcatOperation(lowerPosition, ContainerType.TABLEAU); // move this card to other column
                            if (moveOp != null)
                            {
                                yield return moveOp;
                            }
                        }
                    }
                }
            }
        }
    }

    public void ShowCelebrateAnim()
    {
        // Needs every foundation column full, since rows 12..0 are read. Cards are thrown highest
        // row first, across columns. Throw targets lie inside a camera-sized rectangle centred on
        // the world origin, minus half a card height at each side and 4 at the bottom. Its top
        // edge works out to cards[0].y minus half a card height.
        var cards              = new List<GameObject>(52);
        var foundations        = this[ContainerType.FOUNDATION];
        for (int row = 12; row >= 0; row--)
        {
            for (int col = 0; col < foundations.Length; col++)
            {
                cards.Add(GetGameObjectWithCardId(foundations[col][row].id));
            }
        }

        Vector2 camSize   = new Vector2(Camera.main.orthographicSize * Camera.main.aspect * 2, Camera.main.orthographicSize * 2);
        var     camRect   = new Rect(new Vector2(-camSize.x * 0.5f, -camSize.y *0.5f), camSize);
        var     cardLeftB = cards[0].GetComponent<CardController>().spriteRenderer.size.y * 0.5f;
        var     cardRightB= cardLeftB;
        // Keeping targets below that card keeps ThrowCard's diffY negative for cards at the same
        // height, so its square root stays real.
        var     topHeight = camRect.max.y - cards[0].transform.position.y + cards[0].GetComponent<CardController>().spriteRenderer.size.y * 0.5f;
        var     chdMargin  = 4f;
        var     boundingBox = new Rect(camRect.x + cardLeftB, camRect.y + chdMargin, camSize.x - cardLeftB - cardRightB, camSize.y - topHeight - chdMargin);

        var     enumeratorCards = cards.GetEnumerator();
        // The enumerator is advanced once so Current holds the first card before the chain starts.
        enumeratorCards.MoveNext();
        ScheduleThrowCard(enumeratorCards, boundingBox, 0);

        // Each foundation base also gets a glow that fades from 0 to 0.8 and back, 1 each way,
        // looping until CleanCelebrate stops it.
        for (int col = 0; col < foundations.Length; col++)
        {
            var baseObj   = GetGameObjectAtColBase(new ColumnPosition(ContainerType.FOUNDATION, col));
            var cardGlow = ObjectPool.Instance.GetObject(CARD_GLOW_PREFAB_PATH);
            mUsingCardGlow.Add(cardGlow);
            cardGlow.SetActive(true);
            cardGlow.transform.parent      = baseObj.transform;
            cardGlow.transform.localPosition = new Vector3();
            cardGlow.transform.localRotation = new Quaternion();
            var accessor = new SpriteRendererAlphaAccessor(cardGlow.GetComponent<SpriteRenderer>());
            accessor.alpha = 0;
            var alphaToWhite = new ActionRunAlphaChangeTo(this, accessor, 0.8f, 1);
            var alphaToDark  = new ActionRunAlphaChangeTo(this, accessor, 0, 1);
            mFadeInAndOut[col] = new ActionRunRepeat(this, new ActionRunSequence(this, alphaToWhite, alphaToDark), -1);
            mFadeInAndOut[col].Run();
        }

        FireEvent(EventType.CelebrateBegin);
        mIsCelebrateSkipped = false;
        mExplodedCardCount  = 0;
    }

    public void CleanCelebrate()
    {
        // Stops every celebration loop and action, returns all glows to the pool and pools the
        // cards. Clear calls it even when no celebration ran; every loop here handles empty lists
        // and null slots.
        for (int i = 0; i < mFadeInAndOut.Length; i++)
        {
            if (mFadeInAndOut[i] != null)
            {
                mFadeInAndOut[i].Stop();
                mFadeInAndOut[i] = null;
            }
        }
        foreach (var glowObj in mUsingCardGlow)
        {
            glowObj.SetActive(false);
            ObjectPool.Instance.RecycleObject(CARD_GLOW_PREFAB_PATH, glowObj);
        }
        mUsingCardGlow.Clear();
        foreach (var rotate in actionsRotate)
        {
            rotate.Stop();
        }
        actionsRotate.Clear();

        foreach (var throwAction in actionsThrow)
        {
            throwAction.Stop();
        }
        actionsThrow.Clear();
        ClearCards();
    }

    public void SkipCelebrate()
    {
        // Stops only new throws. Cards already in flight land normally, so fewer than 52 landings
        // happen and ThrowCard doesn't fire CelebrateEnd.
        mIsCelebrateSkipped = true;
    }

    private void ScheduleThrowCard(IEnumerator<GameObject> getNext, Rect boundingBox, float waitTime)
    {
        // Waits waitTime, throws the enumerator's current card and, if another exists, schedules
        // it 0.5 later; the 52nd throw starts about 25.5 after the first.
        ActionRunCallFunc.CallFunc callback = () =>
                     {
                         if (!mIsCelebrateSkipped)
                         {
                             ThrowCard(getNext.Current, boundingBox);
                             if (getNext.MoveNext())
                             {
                                 ScheduleThrowCard(getNext, boundingBox, 0.5f);
                             }
                         }
                     };
        var actionFlow = new ActionRunSequence(this,
                                 new ActionRunWait(this, waitTime),
                                 new ActionRunCallFunc(this, callback));
        actionFlow.Run();
    }

    private void ThrowCard(GameObject card, Rect boundingBox)
    {
        // Throws the card to a random point in boundingBox, treating force as the acceleration and
        // starting with no vertical speed. It falls diffY in time sqrt(2*diffY/-20), and veloX
        // covers diffX in that time. A card at y 3 aimed at y -2: diffY -5, time sqrt(0.5) ≈ 0.71.
        card.transform.position = new Vector3(card.transform.position.x, card.transform.position.y, takenUpCardPositionZ);
        var force = new Vector3(0, -20);
        var randX = UnityEngine.Random.Range(boundingBox.xMin, boundingBox.xMax);
        var randY = UnityEngine.Random.Range(boundingBox.yMin, boundingBox.yMax);
        var diffX = randX - card.transform.position.x;
        var diffY = randY - card.transform.position.y;
        var time  = Mathf.Sqrt(2 * diffY / force.y);
        var veloX = diffX / time;
        var veloY = 0;

        //卡牌碎星发光效果从这里进入
        var cardGlow = ObjectPool.Instance.GetObject(CARD_GLOW_PREFAB_PATH);
        mUsingCardGlow.Add(cardGlow);
        cardGlow.SetActive(true);
        cardGlow.transform.SetParent(card.transform);
        cardGlow.transform.localPosition = new Vector3();
        cardGlow.transform.localRotation = new Quaternion();
        var glowRenderer = cardGlow.GetComponent<SpriteRenderer>();
        // The glow starts transparent and fades in over 80% of the flight.
        glowRenderer.color = new Color(glowRenderer.color.r,glowRenderer.color.g,glowRenderer.color.b, 0f);
        new ActionRunAlphaChangeTo(this,
                                   new SpriteRendererAlphaAccessor(cardGlow.GetComponent<SpriteRenderer>()),
                                   1, time * .8f)
            .Run();
        // Spins 90 degrees every 0.1 without end, until the throw lands or CleanCelebrate stops
        // it.
        var actionRotate = new ActionRunRepeat(card.GetComponent<CardController>(),
                            new ActionRunRotateBy(card.GetComponent<CardController>(), card.transform, new Vector3(0, 0, 90), 0.1f),
                            -1);
        actionsRotate.Add(actionRotate);
        actionRotate.Run();
        var actionThrow = new ActionRunThrow(card.GetComponent<CardController>(), card.transform, new Vector3(veloX, veloY), force, time);
        // On landing the card hides, its glow returns to the pool, and fireworks play and are
        // recycled later. The 52nd landing fires CelebrateEnd.
        actionThrow.doneCallback = a =>
                                   {
                                       mUsingCardGlow.Remove(cardGlow);
                                       cardGlow.SetActive(false);
                                       ObjectPool.Instance.RecycleObject(CARD_GLOW_PREFAB_PATH, cardGlow);
                                       card.SetActive(false);

                                       var fireworks = ObjectPool.Instance.GetObject(CELEBRATE_FIREWORK_PREFAB_PATH);
                                       fireworks.SetActive(true);
                                       fireworks.transform.position = card.transform.position;
                                       var particleSystem = fireworks.GetComponent<ParticleSystem>();
                                       SoundManager.GetInstance().PlayAudio(6, "firework");
                                       StartCoroutine(ScheduleRecycle(CELEBRATE_FIREWORK_PREFAB_PATH, fireworks, particleSystem.main.duration + particleSystem.main.startLifetime.constantMax));
                                       mExplodedCardCount++;
                                       actionsThrow.Remove(actionThrow);
                                       actionsRotate.Remove(actionRotate);
                                       if (mExplodedCardCount == 52)
                                       {
                                           FireEvent(EventType.CelebrateEnd);
                                       }
                                   };
        actionsThrow.Add(actionThrow);
        actionThrow.Run();
    }

    /// <summary>
    /// Objects waiting in ScheduleRecycle, with their pool path, so ExecuteSchedules can return
    /// them early. Dictionary.Add throws if the same object is already pending.
    /// </summary>
    private Dictionary<GameObject, string> schedulingRecycle = new Dictionary<GameObject, string>();
    private IEnumerator ScheduleRecycle(string resPath, GameObject obj, float delay)
    {
        schedulingRecycle.Add(obj, resPath);
        // WaitForSeconds uses scaled game time, so the delay stretches when timeScale is lowered.
        yield return new WaitForSeconds(delay);
        obj.SetActive(false);
        ObjectPool.Instance.RecycleObject(resPath, obj);
        schedulingRecycle.Remove(obj);
    }

    public void OnHandModeChange(string key)
    {
        // Reacts to changes of the left_hand_mode pref. It updates the three controllers and the
        // stick buttons, then snaps every card to its new target position without animation.
        Debug.Log("OnHandModeChange");
        mLeftHand = Prefs.Instance.GetBool(key);
        deckController.UpdateHandMode(mLeftHand);
        tableauController.UpdateHandMode(mLeftHand);
        foundationController.UpdateHandMode(mLeftHand);
        magicStickLeft.SetActive(mLeftHand);
        magicStickRight.SetActive(!mLeftHand);

        RepositionCardOnModeChange();
    }

    private void RepositionCardOnModeChange()
    {
        // Loops over every ContainerType name, so mCards must have one entry per enum value.
        var containerArraySize = Enum.GetNames(typeof (ContainerType)).Length;
        for (int containerIndex = 0; containerIndex < containerArraySize; containerIndex++)
        {
            var container = this[(ContainerType) containerIndex];
            for (int col = 0; col < container.Length; col++)
            {
                for (int row = 0; row < container[col].Count; row++)
                {
                    var id               = container[col][row].id;
                    var cardPosition     = GetCardPositionById(id);
                    var cardWorldPosition= GetCardTargetWorldPosition(cardPosition);
                    var cardObj          = GetGameObjectWithCardId(id);
                    cardObj.transform.position = cardWorldPosition;
                }
            }
        }
    }

    public override string ToString()
    {
        // Debug dump: one line per container column, cards separated by two spaces.
        string s = "game view\n....";
        for (int containerIndex = 0; containerIndex < mCards.Length; containerIndex++)
        {
            for (int col = 0; col < mCards[containerIndex].Length; col++)
            {
                s += string.Format("{0}[{1}]: ", (ContainerType)containerIndex, col);
                for (int row = 0; row < mCards[containerIndex][col].Count; row++)
                {
                    s += mCards[containerIndex][col][row];
                    if (row < mCards[containerIndex][col].Count - 1)
                    {
                        s += "  ";
                    }
                }
                s += '\n';
            }
        }
        return s;
    }
  
	/// <summary>
	/// 设置历史
	/// </summary>
	/// <param name="stack">Stack.</param>
	/// <param name="cards">Cards.</param>
    public void SetHistory(Stack<Operation> stack, List<CardModel>[][] cards)
    {
        // Keeps the given stack and arrays themselves, not copies, so later play edits the
        // caller's objects. Concat counts and traverse counters are not set here.
        mHistoryOperations = stack;
        mCards = cards;
        Debug.Log(">>>设置历史："+mHistoryOperations.Count);
    }
  
  //继续游戏处理
    public void ContinueGame()
    {
        // The draw count comes from the cur_draw_mode pref, not from saved data, and mCards must
        // already be set, for example by SetHistory.
        mMaxDrawCount = Prefs.Instance.GetInt("cur_draw_mode");
        SpawnCards();
        ReStoreCards();
    }

    private void ReStoreCards()
    {
        // Places every object at its model position without animation, then enters Running and
        // reports DealCardEnd as if dealing had just finished.
        var deck = this[ContainerType.DECK];
        var tableau = this[ContainerType.TABLEAU];
        var foundation = this[ContainerType.FOUNDATION];
        Debug.Log(">>>mCardObjects:"+mCardObjects.Count);
        for (var i = 0; i < deck.Length; i++)
        {
            for (int j = 0; j < deck[i].Count; j++)
            {
                GetGameObjectWithCardId(deck[i][j].id).transform.position =
                  GetCardTargetWorldPosition(new CardPosition(ContainerType.DECK, i, j));
            }
        }

        for (var i = 0; i < foundation.Length; i++)
        {
            for (int j = 0; j < foundation[i].Count; j++)
            {
                GetGameObjectWithCardId(foundation[i][j].id).transform.position =
                 GetCardTargetWorldPosition(new CardPosition(ContainerType.FOUNDATION, i, j));
            }
        }

        for (var i = 0; i < tableau.Length; i++)
        {
            for (int j = 0; j < tableau[i].Count; j++)
            {
                var targetPos = new CardPosition(ContainerType.TABLEAU, i, j);
                var targetObj = GetGameObjectWithCardId(tableau[i][j].id);
                var targetPosition = GetCardTargetWorldPosition(targetPos);
                targetObj.transform.position = targetPosition;
            }
        }

        mCurrentState = State.Running;
        FireEvent(EventType.DealCardEnd);
    }

    /// <summary>
    /// Returns the live history and model, not copies.
    /// </summary>
    public Stack<Operation> GetOperationsHis()
    {
        return mHistoryOperations;
    }
    public List<CardModel>[][] GetCardModels()
    {
        return mCards;
    }

    /// <summary>
    /// Releases the dialog and pref listeners registered in Awake.
    /// </summary>
    public void OnDestroy()
    {
        Debug.Log(">>>GameViewGama  销毁");
        ReleaseEvent();
    }

    public void ReleaseEvent()
    {
        DialogManager.Instance.onDialogEvent -= OnDialogEvent;
        Prefs.Instance.RemoveOnValueChangeListener("left_hand_mode", OnHandModeChange);
    }
}
