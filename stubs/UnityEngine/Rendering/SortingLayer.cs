// Stands in for Unity's SortingLayer: the project's sorting layers, bottom to top: Default,
// UI, Invisible, Dialogs, PokerCards. Ids are the layer indexes (Default is 0 as in Unity).
namespace UnityEngine
{
    public struct SortingLayer
    {
        private static readonly string[] sNames = { "Default", "UI", "Invisible", "Dialogs", "PokerCards" };

        private readonly int mIndex;

        private SortingLayer(int index)
        {
            mIndex = index;
        }

        public int id
        {
            get { return mIndex; }
        }

        public string name
        {
            get { return sNames[mIndex]; }
        }

        public int value
        {
            get { return mIndex; }
        }

        public static SortingLayer[] layers
        {
            get
            {
                SortingLayer[] result = new SortingLayer[sNames.Length];
                for (int i = 0; i < sNames.Length; i++)
                {
                    result[i] = new SortingLayer(i);
                }
                return result;
            }
        }

        /// <summary>
        /// 0 (Default) for an unknown name.
        /// </summary>
        public static int NameToID(string name)
        {
            int index = System.Array.IndexOf(sNames, name);
            return index < 0 ? 0 : index;
        }

        /// <summary>
        /// Empty for an unknown id.
        /// </summary>
        public static string IDToName(int id)
        {
            return id >= 0 && id < sNames.Length ? sNames[id] : string.Empty;
        }

        public static int GetLayerValueFromName(string name)
        {
            return NameToID(name);
        }
    }
}
