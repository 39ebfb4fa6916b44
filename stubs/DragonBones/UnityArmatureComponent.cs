// Stands in for the DragonBones Unity runtime: an armature component that keeps the animation it is
// told to play and the sorting it is given. Nothing is drawn; clip lengths come from the prefab view
// ("animationData": [{"name": ..., "duration": seconds}]).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DragonBones
{
    public enum SortingMode
    {
        SortByZ
    }

    public enum AnimationFadeOutMode
    {
        SameLayerAndGroup
    }

    /// <summary>
    /// One clip of the armature: its name and length in seconds.
    /// </summary>
    [Serializable]
    public class AnimationData
    {
        public string name;
        public float duration;
    }

    public class UnityArmatureComponent : MonoBehaviour
    {
        public List<AnimationData> animationData = new List<AnimationData>();
        public SortingMode sortingMode;
        public string sortingLayerName = "Default";
        public int sortingOrder;

        /// <summary>
        /// Parent of the slot objects; the armature's own object when the prefab names none.
        /// </summary>
        [SerializeField]
        private GameObject m_SlotsRoot;

        [NonSerialized]
        private Armature m_Armature;

        public GameObject slotsRoot
        {
            get { return m_SlotsRoot != null ? m_SlotsRoot : gameObject; }
            set { m_SlotsRoot = value; }
        }

        public Armature armature
        {
            get
            {
                if (m_Armature == null)
                {
                    m_Armature = new Armature(this);
                }
                return m_Armature;
            }
        }

        public Animation animation
        {
            get { return armature.animation; }
        }
    }

    public class Armature
    {
        public readonly Animation animation;

        public Armature(UnityArmatureComponent component)
        {
            animation = new Animation(component.animationData);
        }
    }

    public class Animation
    {
        public readonly Dictionary<string, AnimationData> animations = new Dictionary<string, AnimationData>();

        public string lastAnimationName { get; private set; }

        public Animation(List<AnimationData> data)
        {
            if (data != null)
            {
                foreach (AnimationData clip in data)
                {
                    animations[clip.name] = clip;
                }
            }
        }

        /// <summary>
        /// Stops everything: no animation is current.
        /// </summary>
        public void Reset()
        {
            lastAnimationName = null;
        }

        /// <summary>
        /// Makes the named clip the current one; fading, layers and play times are not simulated.
        /// </summary>
        public void FadeIn(string animationName, float fadeInTime, int playTimes, int layer, string group,
            AnimationFadeOutMode fadeOutMode, bool additive, bool displayControl, bool pauseFadeOut,
            bool pauseFadeIn)
        {
            lastAnimationName = animationName;
        }
    }
}
