/*
 * Runs one layered card-matching board. It builds cards from a layout text, keys each card by
 * (col, row, layer), deals matching pairs of type ids, and handles selection, matching, undo,
 * hints and win detection. StartGame shows an interstitial and loads the layout in a coroutine,
 * then either restores the saved board through DataManager or marks selectable cards, shuffles and
 * saves. Matches, undo and replay each rewrite the save through SaveCurrentData, and other
 * components hear of changes through MessageManager messages. eliminateStack holds removed cards
 * in pairs, so undo pops two at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CardSystem : MonoBehaviour
{
    /// <summary>
    /// Deferred LINQ query over cardDic that groups cards by Id and keeps groups of two or more. It
    /// is re-evaluated on each enumeration, so Hint and CalculateStep see the current Ids after a
    /// shuffle.
    /// </summary>
    private IEnumerable<IGrouping<int, KeyValuePair<Vector3, Card>>> duplicateValues;
    private Dictionary<Vector3, Card> cardDic;

    private Stack<Card> eliminateStack;

    /// <summary>
    /// Number of cards still on the board; Shuffle sizes its value array from it, so it must match
    /// the active card count.
    /// </summary>
    private int cardCount;

    private Transform cardPile;

    private Card firstCard;
    private Card secondCard;

    private GameObject selectCursor;

    private void Awake()
    {
        cardDic = new Dictionary<Vector3, Card>();
        eliminateStack = new Stack<Card>();
        GetAllComponent();
    }

    private void GetAllComponent()
    {
        cardPile = transform.Find("CardPile");
        RegisterMsg();
    }
    
    private void RegisterMsg()
    {
        MessageManager manager = Singleton<MessageManager>.Instance;
        manager.AddMsgListener(Msg.Replay, (p) => { Replay(); });
        // NextLevel gets two handlers, and the multicast delegate runs them in the order added, so
        // the old board is torn down before the new one starts.
        manager.AddMsgListener(Msg.NextLevel, (p) => { ExitGame(); });
        manager.AddMsgListener(Msg.NextLevel, (p) => { StartGame(); });
    }
    
    private void CreateCardLayout(string layoutData)
    {
        // Entry 0 is the layer count, and the rows of layer i start at entry i * layoutRow + 3,
        // each row a string with '1' wherever a card is created.
        string[] layoutLines = layoutData.Split(';');

        int layoutLayerNum = int.Parse(layoutLines[0]);

        GameObject cardObj = Singleton<ResourceManager>.Instance.cardPrefab;

        // Cells are walked by anti-diagonal k = row + col; the largest is 15 + 35 = 50, so 51
        // diagonals cover the 16×36 grid once each.
        int iMax = 51;

        for (int i = 0; i < layoutLayerNum; ++i)
        {
            for (int k = 0; k < iMax; k++)
            {
                // Each diagonal starts at row min(k, 15) and steps up one row and right one
                // column; for k = 3 it visits (col,row) (0,3), (1,2), (2,1), (3,0).
                int row = k < Common.layoutRow ? k : Common.layoutRow - 1;

                for (int col = k - row; row >= 0 && col < Common.layoutCol; row--,col++)
                {
                    // Each row string must be long enough for the largest column visited, up to 36
                    // characters, or the indexing throws.
                    char flag = layoutLines[i * Common.layoutRow + 3 + row].ToCharArray()[col];
                    if (flag == '1')
                    {
                        GameObject tmpCard = Instantiate(cardObj, cardPile);

                        // Each higher layer shifts 10 left and 10 up; col 2, row 1, layer 1 lands
                        // at (-640 + 82 - 10, 350 - 48 + 10) = (-568, 312).
                        Vector2 pos = Common.oriPos + new Vector2(col * Common.cardOffsetX + Common.layerOffsetX * i,
                            row * Common.cardOffsetY + Common.layerOffsetY * i);
                        tmpCard.transform.localPosition = pos;
                        tmpCard.name = col + "_" + row + "_" + i;
                        Vector3 flagKey = new Vector3(col, row, i); 
                        Card card = tmpCard.GetComponent<Card>();
                        // Add throws on a repeated key, but the diagonal walk reaches each (col,
                        // row, layer) cell only once.
                        cardDic.Add(flagKey, card);
                        card.SetBaseData(col, row, i, this);
                    }
                }
            }
        }

        cardCount = cardDic.Count;
        // The maximum score is 50 per card; DataManager.CalculateStar measures Score against it.
        Singleton<DataManager>.Instance.TotalScore = cardCount * Common.cardScore;
    }

    public void Shuffle()
    {
        // Values are filled in equal adjacent pairs, so six cards get ids a, a, b, b, c, c; an
        // even cardCount keeps every id paired.
        int[] values = new int[cardCount];
        for (int i = 0; i < values.Length; i += 2)
        {
            values[i] = UnityEngine.Random.Range(0, Common.cardTypeNum);
            values[i + 1] = values[i];
        }

        int arrlength = values.Length;
        // The last two slots form a pair and go to the first two clickable cards found, so at
        // least one match is open whenever two cards can be clicked; arrlength then bounds the
        // pool for the other cards.
        int firstFreeIndex = --arrlength;
        int secondFreeIndex = --arrlength;
        foreach (Card card in cardDic.Values)
        {
            if (card.Active)
            {
                if (card.CanClick && firstFreeIndex != -1)
                {
                    card.SetCardType(values[firstFreeIndex]);
                    firstFreeIndex = -1;
                }
                else if (card.CanClick && secondFreeIndex != -1)
                {
                    card.SetCardType(values[secondFreeIndex]);
                    secondFreeIndex = -1;
                }
                else
                {
                    // Integer Random.Range excludes the upper bound. The chosen slot is
                    // overwritten by the last live value and the pool shrinks, so each value is
                    // dealt once; with six cards the pool starts as indices 0 to 3.
                    int index = UnityEngine.Random.Range(0, arrlength);
                    card.SetCardType(values[index]);
                    values[index] = values[--arrlength];
                }
            }
        }

        //重乱后更新重叠的牌列表
        duplicateValues = cardDic.GroupBy(x => x.Value.Id).Where(x => x.Count() > 1);
        // Undo history refers to the old deal, so it is dropped after a reshuffle.
        eliminateStack.Clear();
        Singleton<MessageManager>.Instance.SendMessage(Msg.Shuffle, null);
    }

    //撤销
    public void Revoke()
    {
        // Matches are pushed in pairs, so fewer than two entries means there is nothing to undo.
        if (eliminateStack.Count < 2)
        {
            return;
        }
        
        Card card = eliminateStack.Pop();
        Card card2 = eliminateStack.Pop();

        card.HideOrShow(true);
        card2.HideOrShow(true);

        card.CheckCoverCardCanSelect();
        card2.CheckCoverCardCanSelect();
        // Restores the count that Eliminate took off, so a later Shuffle sizes its values
        // correctly.
        cardCount += 2;

        SaveCurrentData();
    }
    
    //提示 指引两张相同的牌
    public bool Hint()
    {
        // Finds the first Id group holding two cards that are both shown and clickable, and makes
        // both jump; returns false when no such pair exists.
        foreach (IGrouping<int,KeyValuePair<Vector3,Card>> pairs in duplicateValues)
        {
            Card first = null;
            foreach (KeyValuePair<Vector3, Card> kv in pairs)
            {
                Card card = kv.Value;
                if (card.Active && card.CanClick)
                {
                    if (first == null)
                    {
                        first = card;
                    }
                    else
                    {
                        first.Jump();
                        card.Jump();
                        return true;
                    }
                }
            }
        }

        return false;
    }

    public void SelectCard(Card card)
    {
        // Selection has two steps: with no first card the clicked card is selected; clicking it
        // again deselects it; a card with the same Id completes a match; any other card becomes
        // the new first card.
        if (firstCard == null)
        {
            selectCursor.SetActive(true);
            selectCursor.transform.SetParent(card.transform);
            selectCursor.transform.localPosition = Vector3.zero;
            firstCard = card;
        }
        else
        {
            if (firstCard == card)
            {
                selectCursor.SetActive(false);
                firstCard = null;
            }
            else
            {
                if (firstCard.Id == card.Id)
                {
                    // TimeStart is sent on every match, before the cards are removed.
                    Singleton<MessageManager>.Instance.SendMessage(Msg.TimeStart, null);
                    secondCard = card;
                    Eliminate();
                    selectCursor.SetActive(false);
                    firstCard = null;
                }
                else
                {
                    selectCursor.transform.SetParent(card.transform);
                    selectCursor.transform.localPosition = Vector3.zero;
                    firstCard = card;
                }
            }
        }
    }

    public void Eliminate()
    {
        // Pushed as a pair, matching Revoke's two pops.
        eliminateStack.Push(firstCard);
        eliminateStack.Push(secondCard);

        firstCard.HideOrShow(false);
        secondCard.HideOrShow(false);

        firstCard.CheckCoverCardCanSelect();
        secondCard.CheckCoverCardCanSelect();
        cardCount -= 2;
        Card[] anim = { firstCard, secondCard };
        KeyValuesUpdate kv = new KeyValuesUpdate("Anim", anim);
        // Listeners receive both removed cards as a Card array under the key Anim.
        Singleton<MessageManager>.Instance.SendMessage(Msg.Eliminate, kv);
        SaveCurrentData();
        EndCheck();
    }

    private void EndCheck()
    {
        // Counting stops once two clickable cards are found. Only zero clickable cards pushes the
        // Win view; exactly one leaves the game running.
        int remaining = 0;
        foreach (Card card in cardDic.Values)
        {
            if (card.Active && card.CanClick)
            {
                remaining++;
                if (remaining > 1)
                {
                    return;
                }
            }
        }

        if (remaining == 0)
        {
            Singleton<UIManager>.Instance.Push(UIType.Win);
        }
    }

    public int CalculateStep()
    {
        int step = 0;
        foreach (IGrouping<int, KeyValuePair<Vector3, Card>> pairs in duplicateValues)
        {
            int temp = 0;
            foreach (KeyValuePair<Vector3, Card> kv in pairs)
            {
                Card card = kv.Value;
                if (card.Active && card.CanClick)
                {
                    temp++;
                }
            }

            // Each group adds half its clickable cards, rounded down: three clickable cards of one
            // Id give one step, and four give two.
            step += temp / 2;
        }

        return step;
    }

    public void CardCover(bool cover)
    {
        foreach (Card card in cardDic.Values)
        {
            // Every card must have a child named Face; covering hides it.
            card.transform.Find("Face").gameObject.SetActive(!cover);
        }
    }

    public Card GetCard(Vector3 key)
    {
        // Returns null for a key with no card, since TryGetValue leaves the out value at its
        // default.
        cardDic.TryGetValue(key, out Card target);
        return target;
    }

    public int GetUndoStackCount()
    {
        return eliminateStack.Count;
    }

    public void ExitGame()
    {
        eliminateStack.Clear();
        cardDic.Clear();
        duplicateValues = null;

        // Unity defers Destroy to the end of the frame, so iterating the children while destroying
        // them does not skip any.
        foreach (Transform card in cardPile)
        {
            Destroy(card.gameObject);
        }
    }

    public void StartGame()
    {
        Singleton<AdmobManager>.Instance.ShowInterstitial();
        StartCoroutine(AsyncLoadLayout());
    }

    private IEnumerator AsyncLoadLayout()
    {
        // Waits for the layout text at the path set by DataManager.LoadLayoutData.
        WWW www = new WWW(Singleton<DataManager>.Instance.layoutPath);
        yield return www;

        string layoutData = www.text;

        Singleton<MusicManager>.Instance.Play(Music.Shuffle);
        CreateCardLayout(layoutData);

        // On a fresh start the selectable flags are set before Shuffle, because Shuffle relies on
        // CanClick to reserve its open pair.
        if (!NewOrLoad())
        {
            foreach (Card card in cardDic.Values)
            {
                card.CheckCanSelect();
            }
            Shuffle();
            SaveCurrentData();
        }

        if (selectCursor == null)
        {
            selectCursor = Instantiate(Resources.Load<GameObject>("Prefab/Selected"), transform);
            selectCursor.SetActive(false);
        }

        Singleton<MessageManager>.Instance.SendMessage(Msg.Refresh, null);
        Singleton<AdmobManager>.Instance.LoadNewAdmob();
    }

    private bool NewOrLoad()
    {
        string data = Singleton<DataManager>.Instance.LoadCurrentData();
        if (string.IsNullOrEmpty(data))
        {
            return false; 
        }
        else
        {
            try
            {
                // LoadCurrentData has already read the level and score lines, so entry 0 is the
                // card line and entry 1 is the undo line.
                string[] datas = data.Split('\n');
                string[] cards = datas[0].Split(';');
                // Each entry ends with ';', so the last split element is empty and skipped.
                for (int i = 0; i < cards.Length - 1; ++i)
                {
                    string[] info = cards[i].Split(':');
                    string[] pos = info[0].Split(',');
                    Vector3 key = new Vector3(float.Parse(pos[0]), float.Parse(pos[1]), float.Parse(pos[2]));
                    if (cardDic.TryGetValue(key, out Card card))
                    {
                        // Entries have the form x,y,z:Id:Active:CanClick. A saved Id of 35 is
                        // loaded as 38, and any other Id as written.
                        card.SetCardType(info[1] == "35" ? 38 : int.Parse(info[1]));
                        card.HideOrShow(bool.Parse(info[2]));
                        card.SetClick(bool.Parse(info[3]));
                    }
                }

                string[] eliminates = datas[1].Split(';');
                for (int i = 0; i < eliminates.Length - 1; ++i)
                {
                    string[] pos = eliminates[i].Split(',');
                    Vector3 key = new Vector3(float.Parse(pos[0]), float.Parse(pos[1]), float.Parse(pos[2]));
                    if (cardDic.TryGetValue(key, out Card card))
                    {
                        // The undo line is written bottom-first, so pushing in file order rebuilds
                        // the same stack.
                        eliminateStack.Push(card);
                    }
                }
                duplicateValues = cardDic.GroupBy(x => x.Value.Id).Where(x => x.Count() > 1);
                // The remaining count is recomputed from the cards still shown rather than read
                // from the save.
                cardCount = cardDic.Values.Count(x => x.Active);
            }
            catch
            {
                // Any malformed part sends the caller down the fresh-board path.
                return false;
            }
        }

        return true;
    }

    public void Replay()
    {
        // All cards are shown before any CheckCanSelect runs, so each check sees the full board.
        // Ids stay as dealt, so Replay repeats the same deal.
        foreach (Card card in cardDic.Values)
        {
            card.HideOrShow(true);
        }

        foreach (Card card in cardDic.Values)
        {
            card.CheckCanSelect();
        }
        cardCount = cardDic.Count;
        eliminateStack.Clear();
        SaveCurrentData();
        Singleton<MessageManager>.Instance.SendMessage(Msg.Refresh, null);
    }

    public void SaveCurrentData()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        DataManager dataManager = Singleton<DataManager>.Instance;
        // The save holds, one per line: the level; Score;Time;Step; one x,y,z:Id:Active:CanClick;
        // entry per card; and the undo stack. LoadCurrentData and NewOrLoad read it back in that
        // order.
        sb.Append(dataManager.level.ToString());
        sb.Append('\n');
        sb.Append(dataManager.Score.ToString());
        sb.Append(';');
        sb.Append(dataManager.Time.ToString());
        sb.Append(';');
        sb.Append(dataManager.Step.ToString());
        sb.Append('\n');

        foreach (KeyValuePair<Vector3, Card> pair in cardDic)
        {
            sb.Append(pair.Key.x + "," + pair.Key.y + "," + pair.Key.z);
            sb.Append(':');
            sb.Append(pair.Value.Id.ToString());
            sb.Append(':');
            // bool.ToString gives True or False, which bool.Parse in NewOrLoad accepts.
            sb.Append(pair.Value.Active.ToString());
            sb.Append(':');
            sb.Append(pair.Value.CanClick.ToString());
            sb.Append(';');
        }

        sb.Append('\n');

        // Enumerating a Stack yields the top first, so Reverse writes the bottom first.
        foreach (Card card in eliminateStack.Reverse())
        {
            sb.Append(card.col);
            sb.Append(',');
            sb.Append(card.row);
            sb.Append(',');
            sb.Append(card.layer);
            sb.Append(';');
        }
        sb.Append('\n');

        Singleton<DataManager>.Instance.SaveCurrentData(sb);
    }
}
