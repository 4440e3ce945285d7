/*
 * Holds the serializable state and content types shared by the game code. SaveGame keeps a
 * per-pack state value and solved count keyed by pack name, plus per-table flag and hint arrays
 * keyed by a short table id, created the first time they are requested. MetaPlayState tracks
 * PlayState entries per table, and PackData stores its three integer costs in an encoded form read
 * back through its properties. MetaGroup and MetaGroup2 map int or string keys to MinHeap
 * instances, while MetaTable hands out table ids either from a growing counter or from a heap of
 * ids given back to it. QuestionData, TableData and TableAssetData carry answer and clue pairs
 * with an option grid, which TableAssetData flattens into one array.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;

namespace GamepalyData
{
    /// <summary>
    /// Per-table record pairing a bool array with a timestamp; MetaPlayState stores and merges
    /// these by tableId.
    /// </summary>
    [System.Serializable]
    public class PlayState
    {
        public int tableId;
        public bool[] state;
        public System.DateTime date;

        /// <summary>
        /// Leaves state null and date at default(DateTime), so callers of GetTableState for an
        /// unknown table receive these empty values.
        /// </summary>
        public PlayState(int tableId)
        {
            this.tableId = tableId;
        }

        public PlayState(int tableId, bool[] state, System.DateTime date)
        {
            this.tableId = tableId;
            this.state = state;
            this.date = date;
        }
    }

    /// <summary>
    /// Collection of PlayState entries for one appId, keyed by tableId.
    /// </summary>
    [System.Serializable]
    public class MetaPlayState
    {
        public int appId;

        private Dictionary<int, PlayState> playStateCollection;

        public MetaPlayState(int appId)
        {
            this.appId = appId;
            playStateCollection = new Dictionary<int, PlayState>(12);
        }

        /// <summary>
        /// Returns the stored entry, or a fresh PlayState for an unknown id that is not added to
        /// the collection, so nothing is recorded until SetTableState is called.
        /// </summary>
        public PlayState GetTableState(int tableId)
        {
            PlayState play = null;
            if (! playStateCollection.TryGetValue(tableId, out play))
            {
                play = new PlayState(tableId);
            }

            return play;
        }

        /// <summary>
        /// An existing entry is updated in place, taking the new state array by reference and the
        /// new date; an unknown id stores the passed object itself, so later changes to it show up
        /// in the collection.
        /// </summary>
        public void SetTableState(PlayState playState)
        {
            PlayState tableStateData = null;
            if (playStateCollection.TryGetValue(playState.tableId, out tableStateData))
            {
                tableStateData.state = playState.state;
                tableStateData.date = playState.date;
            }
            else
            {
                playStateCollection.Add(playState.tableId, playState);
            }

        }

        /// <summary>
        /// Copies the current values into a new array; its order follows dictionary enumeration.
        /// </summary>
        public PlayState[] ToArray()
        {
            return playStateCollection.Values.ToArray();
        }
    }

    /// <summary>
    /// Save data: per-table progress keyed by short id and per-pack PackState keyed by pack name.
    /// </summary>
    [System.Serializable]
    public class SaveGame
    {
        public Dictionary<short, TableSaveData> tableSave;

        private Dictionary<string, PackState> packState;

        public int lastLockPack;
        public int appId;

        /// <summary>
        /// packData must hold at least one element, since index 0 is read directly, and names must
        /// be distinct, because Dictionary.Add throws on a duplicate key. The first pack starts
        /// with stateValue 10 and every other pack with 0; all solved counts start at 0.
        /// </summary>
        public SaveGame(PackData[] packData ,int appId)
        {
            tableSave = new Dictionary<short, TableSaveData>();
            packState = new Dictionary<string, PackState>(packData.Length);

            packState.Add(packData[0].name, new PackState(10, 0));
            for (int i = 1; i < packData.Length; i++)
            {
                packState.Add(packData[i].name, new PackState(0, 0));
            }

            lastLockPack = 1;

            this.appId = appId;
        }

        /// <summary>
        /// Creates and stores an empty TableSaveData on first request, so repeated calls with the
        /// same id return the same instance.
        /// </summary>
        public TableSaveData GetTableSave(short tableId)
        {
            TableSaveData tableData = null;
            if (!tableSave.TryGetValue(tableId, out tableData))
            {
                tableData = new TableSaveData();
                tableSave.Add(tableId, tableData);
            }

            return tableData;
        }

        /// <summary>
        /// categoryName must already be a key; otherwise TryGetValue leaves packStateTmp null and
        /// the increment throws a NullReferenceException. Because PackState is a class, the
        /// increment changes the stored entry directly, and the new count is returned.
        /// </summary>
        public int IncreaseTableCount(string categoryName)
        {
            PackState packStateTmp;

            packState.TryGetValue(categoryName, out packStateTmp);
            packStateTmp.solvedTableCount++;

            return packStateTmp.solvedTableCount;
        }

        /// <summary>
        /// The int is cast to short, so values outside the short range wrap. As in
        /// IncreaseTableCount, an unknown name throws when the null result is dereferenced.
        /// </summary>
        public void ChangeCategoryState(int stateValue, string categoryName)
        {
            PackState packStateTmp;

            packState.TryGetValue(categoryName, out packStateTmp);
            packStateTmp.stateValue = (short)stateValue;
        }

        public short GetPackState(string categoryName)
        {
            PackState packStateTmp;

            packState.TryGetValue(categoryName, out packStateTmp);
            return packStateTmp.stateValue;
        }

        /// <summary>
        /// Returns the live dictionary, so changes made by the caller alter the save data.
        /// </summary>
        public Dictionary<string, PackState> GetPackState()
        {
            return packState;
        }

        /// <summary>
        /// Dictionary.Add throws if the name is already present; IsPackExist can be checked first.
        /// </summary>
        public void AddNewPack(string categoryName)
        {
            packState.Add(categoryName, new PackState(0, 0));
        }

        public int PackCount
        {
            get { return packState.Count; }
        }

        public bool IsPackExist(string packName)
        {
            return packState.ContainsKey(packName);
        }



        /// <summary>
        /// Overwrites the solved count with completeCount cast to short; the pack name must already
        /// exist.
        /// </summary>
        public void SetCompleteCount(int completeCount ,string packName)
        {
            PackState packStateTmp = null;
            packState.TryGetValue(packName, out packStateTmp);
            packStateTmp.solvedTableCount = (short)completeCount;
        }
    }

    /// <summary>
    /// Reference type, so the SaveGame methods change entries in place without writing them back.
    /// </summary>
    [System.Serializable]
    public class PackState
    {
        public short stateValue;
        public short solvedTableCount;
        public PackState(short stateValue, short solvedTableCount)
        {
            this.stateValue = stateValue;
            this.solvedTableCount = solvedTableCount;
        }
    }
    /// <summary>
    /// Per-table progress: 20 button flags, 7 question flags and 7 hint values.
    /// </summary>
    [System.Serializable]
    public class TableSaveData
    {
        public bool[] buttonState;
        public bool[] questionState;
        public short[] hintStatus;

        public TableSaveData()
        {
            buttonState = new bool[20];
            questionState = new bool[7];
            hintStatus = new short[7];
        }
        /// <summary>
        /// Replaces the button and question arrays with fresh all-false ones, but keeps hintStatus,
        /// so hint values survive a reset.
        /// </summary>
        public void Reset()
        {
            buttonState = new bool[20];
            questionState = new bool[7];
        }

        /// <summary>
        /// Marks every button flag true across the array's full length.
        /// </summary>
        public void CompleteButton()
        {
            for (int i = 0; i < buttonState.Length; i++)
            {
                buttonState[i] = true;
            }
        }
    }

    /// <summary>
    /// Private fields marked SerializeField so Unity stores them while code uses the properties.
    /// </summary>
    [System.Serializable]
    public class QuestionData
    {

        [SerializeField]
        private string answer;
        [SerializeField]
        private string clue;

        public string Answer
        {
            get
            {
                return answer;
            }
            set
            {
                answer = value;
            }
        }

        public string Clue
        {
            get
            {
                return clue;
            }
            set
            {
                clue = value;
            }
        }
    }

    /// <summary>
    /// Holds the option grid as a two-dimensional array, which TableAssetData converts to a flat
    /// one.
    /// </summary>
    [System.Serializable]
    public class TableData
    {
        public int categoryId;
        public QuestionData[] questionData;
        public string[,] optionButton;
    }

    /// <summary>
    /// Asset form of a table: questions kept as given, options flattened so Unity's serializer,
    /// which handles one-dimensional arrays but not multidimensional ones, can store them.
    /// </summary>
    [System.Serializable]
    public class TableAssetData
    {
        public QuestionData[] questionData;
        public string[] optionButton;
        public TableAssetData(QuestionData[] question, string[,] option)
        {
            questionData = question;
            optionButton = ConvertOption(option);
        }

        /// <summary>
        /// Flattens in row-major order: element [i, j] goes to i * columns + j. For a 2x3 grid, [1,
        /// 2] lands at 1 * 3 + 2 = 5, giving six slots in all. A grid with a zero dimension yields
        /// an empty array.
        /// </summary>
        private string[] ConvertOption(string[,] input)
        {
            int length1 = input.GetLength(0);
            int length2 = input.GetLength(1);

            string[] output = new string[length1 * length2];


            for (int i = 0; i < length1; ++i)
            {
                for (int j = 0; j < length2; ++j)
                {
                    output[i * length2 + j] = input[i, j];
                }
            }

            return output;
        }
    }

    /// <summary>
    /// Pack description whose three costs are stored as (value + offset) * 10 plus a random digit,
    /// with offsets 13 for coins, 73 for stars and 41 for gifts, and decoded by the property
    /// getters.
    /// </summary>
    [System.Serializable]
    public struct PackData
    {
        public string name;
        [SerializeField]
        private int giftCoin;
        [SerializeField]
        private int starCost;
        [SerializeField]
        private int coinCost;

        /// <summary>
        /// Sets each stored field to the encoded form of zero: 137 for coins reads back as 137 / 10
        /// - 13 = 0. By C# rules, a plain new PackData() or default(PackData) skips this
        /// constructor, leaving the fields at 0, so the getters then return -13.
        /// </summary>
        public PackData(string name = "")
        {
            this.giftCoin = (0 + 41) * 10 + 2;
            this.starCost = (0 + 73) * 10 + 6;
            this.coinCost = (0 + 13) * 10 + 7;

            this.name = name;
        }

        /// <summary>
        /// The setter adds Random.Range(1, 10), an int from 1 to 9, which the getter discards
        /// through integer division. For example, setting 5 stores 180 plus 1..9, giving 181..189,
        /// and reading returns 18 - 13 = 5. Because division truncates toward zero, the round trip
        /// holds only for values of -13 and above.
        /// </summary>
        public int CoinCost
        {
            get
            {
                int coin = coinCost / 10;
                coin -= 13;

                return coin;
            }

            set
            {
                int coin = value + 13;
                coin *= 10;
                coin = UnityEngine.Random.Range(1, 10) + coin;

                coinCost = coin;
            }
        }

        /// <summary>
        /// Same encoding as CoinCost with an offset of 73: setting 2 stores 750 plus 1..9 and reads
        /// back as 75 - 73 = 2.
        /// </summary>
        public int StarCost
        {
            get
            {
                int star = starCost / 10;
                star -= 73;

                return star;
            }

            set
            {
                int star = value + 73;
                star *= 10;
                star = UnityEngine.Random.Range(1, 10) + star;

                starCost = star;
            }
        }

        /// <summary>
        /// Same encoding with an offset of 41; the constructor's 412 decodes to 0.
        /// </summary>
        public int GiftCoin
        {
            get
            {
                int coinGift = giftCoin / 10;
                coinGift -= 41;

                return coinGift;
            }

            set
            {
                int coinGift = value + 41;
                coinGift *= 10;
                coinGift = UnityEngine.Random.Range(1, 10) + coinGift;

                giftCoin = coinGift;
            }
        }
    }

    /// <summary>
    /// Maps int category ids to MinHeap instances.
    /// </summary>
    [System.Serializable]
    public class MetaGroup
    {
        private Dictionary<int, MinHeap> meta;

        public MetaGroup()
        {
            meta = new Dictionary<int, MinHeap>();
        }

        /// <summary>
        /// Returns null for an unknown id and creates nothing, unlike GetGroup.
        /// </summary>
        public MinHeap TryGetGroup(int categoryId)
        {
            MinHeap result = null;
            meta.TryGetValue(categoryId, out result);
            return result;
        }
        
        /// <summary>
        /// Copies the heaps into a new array in dictionary enumeration order.
        /// </summary>
        public MinHeap[] GetAllHeap()
        {
            MinHeap[] heap = new MinHeap[meta.Values.Count];
            meta.Values.CopyTo(heap, 0);
            return heap;
        }

        /// <summary>
        /// Creates, stores and returns a MinHeap(10) when the id is missing, so it never returns
        /// null.
        /// </summary>
        public MinHeap GetGroup(int categoryId)
        {
            MinHeap result = null;
            if (!meta.TryGetValue(categoryId, out result))
            {
                result = new MinHeap(10);
                meta.Add(categoryId, result);
            }
            return result;
        }

        /// <summary>
        /// Never replaces an existing group; returns false and ignores the passed heap if the key
        /// is taken.
        /// </summary>
        public bool AddGroup(int key ,MinHeap group)
        {
            bool isSucces = false;
            if (!meta.ContainsKey(key))
            {
                meta.Add(key, group);
                isSucces = true;
            }

            return isSucces;
        }

        public bool RemoveGroup(int key)
        {
            return meta.Remove(key);
        }

        /// <summary>
        /// Returns false when the key is absent; otherwise returns the result of the heap's Remove.
        /// </summary>
        public bool RemoveGroupMember(int key, int member)
        {
            MinHeap heap = null;
            bool isSucces = false;

            if (meta.TryGetValue(key, out heap))
            {
                isSucces = heap.Remove(member);
            }

            return isSucces;
        }
    }

    /// <summary>
    /// String-keyed counterpart of MetaGroup with the same lookup, create and remove rules, plus
    /// direct access to the dictionary.
    /// </summary>
    [System.Serializable]
    public class MetaGroup2
    {
        private Dictionary<string, MinHeap> meta;

        public MetaGroup2()
        {
            meta = new Dictionary<string, MinHeap>();
        }

        public MetaGroup2(int size)
        {
            meta = new Dictionary<string, MinHeap>(size);
        }

        public MinHeap TryGetGroup(string categoryName)
        {
            MinHeap result = null;
            meta.TryGetValue(categoryName, out result);
            return result;
        }

        public MinHeap[] GetAllHeap()
        {
            MinHeap[] heap = new MinHeap[meta.Values.Count];
            meta.Values.CopyTo(heap, 0);
            return heap;
        }

        /// <summary>
        /// Exposes the live dictionary, so callers can change groups without going through
        /// AddGroup.
        /// </summary>
        public Dictionary<string, MinHeap> GetRoot
        {
            get { return meta; }
        }

        public MinHeap GetGroup(string categoryName)
        {
            MinHeap result = null;
            if (!meta.TryGetValue(categoryName, out result))
            {
                result = new MinHeap(10);
                meta.Add(categoryName, result);
            }
            return result;
        }

        public bool AddGroup(string key, MinHeap group)
        {
            bool isSucces = false;
            if (!meta.ContainsKey(key))
            {
                meta.Add(key, group);
                isSucces = true;
            }

            return isSucces;
        }

        public bool RemoveGroup(string key)
        {
            return meta.Remove(key);
        }

        public bool RemoveGroupMember(string key, int member)
        {
            MinHeap heap = null;
            bool isSucces = false;

            if (meta.TryGetValue(key, out heap))
            {
                isSucces = heap.Remove(member);
            }

            return isSucces;
        }
    }

    /// <summary>
    /// Issues table ids: ids returned through AddRemovedTable are handed out again before new ones
    /// come from the counter, which starts at 1.
    /// </summary>
    [System.Serializable]
    public class MetaTable
    {
        private int tableCounter;
        private MinHeap heap;

        public MetaTable()
        {
            tableCounter = 1;
            heap = new MinHeap(10);
        }

        /// <summary>
        /// The setter only raises the counter: with 5 stored, setting 3 keeps 5 and setting 8
        /// stores 8.
        /// </summary>
        public int TableCount
        {
            get { return tableCounter; }
            set
            {
                tableCounter = Mathf.Max(value, tableCounter);
            }
        }

        /// <summary>
        /// Consumes an id. With an empty heap it returns the counter and then increments it, so 1,
        /// 2, 3 are issued in turn; otherwise it takes the value returned by the heap's Pop.
        /// </summary>
        public int RemoveSuitId()
        {
            int result = -5;
            if(heap.Count < 1)
            {
                result = tableCounter;
                tableCounter++;
            }
            else
            {
                result = heap.Pop();
            }
            return result;
        }

        /// <summary>
        /// Same choice as RemoveSuitId but consumes nothing, so it previews the id the next
        /// RemoveSuitId call would return.
        /// </summary>
        public int GetSuitId()
        {
            int result = -5;
            if (heap.Count < 1)
            {
                result = tableCounter;
            }
            else
            {
                result = heap.Peak();
            }
            return result;
        }

        /// <summary>
        /// Pushes without checking for duplicates or for ids the counter has not yet issued.
        /// </summary>
        public void AddRemovedTable(int tableId)
        {
            heap.Push(tableId);
        }
    }
    
}
