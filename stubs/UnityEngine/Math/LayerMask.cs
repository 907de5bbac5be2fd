// Part of the engine stand-in (UnityEngine): the layer bit mask and the project's layer names.
namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] s_LayerNames = CreateLayerNames();

        private int m_Mask;

        /// <summary>
        /// Layer names come from this fixed table, unlike Unity, which reads them from the
        /// project's settings; a slot left null answers -1 in NameToLayer and "" in LayerToName.
        /// </summary>
        private static string[] CreateLayerNames()
        {
            string[] names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            names[8] = "Unit";
            names[11] = "SpriteLights";
            return names;
        }

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        public static int NameToLayer(string layerName)
        {
            if (layerName == null)
            {
                return -1;
            }
            for (int i = 0; i < s_LayerNames.Length; i++)
            {
                if (s_LayerNames[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }

        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer >= s_LayerNames.Length)
            {
                return "";
            }
            return s_LayerNames[layer] ?? "";
        }

        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null)
            {
                return 0;
            }
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}
