// Stands in for Unity's LayerMask: the project's GameObject layers Default (0), UI (5),
// Invisible (8), Dialogs (9) and PokerCards (10).
namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] sNames = new string[32];

        /// <summary>
        /// Layers 1, 2 and 4 stay unnamed here, but Unity always names them as built-in layers.
        /// </summary>
        static LayerMask()
        {
            sNames[0] = "Default";
            sNames[5] = "UI";
            sNames[8] = "Invisible";
            sNames[9] = "Dialogs";
            sNames[10] = "PokerCards";
        }

        [SerializeField]
        private int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int mask)
        {
            LayerMask result = new LayerMask();
            result.m_Mask = mask;
            return result;
        }

        /// <summary>
        /// -1 for an unknown name.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            return layerName == null ? -1 : System.Array.IndexOf(sNames, layerName);
        }

        /// <summary>
        /// Empty for an unnamed layer.
        /// </summary>
        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < sNames.Length && sNames[layer] != null ? sNames[layer] : string.Empty;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}
