/*
 * Resolves interaction animation clips from a serialized two-level table. The outer list is keyed
 * by a primary interactive type and holds an idle clip and an inner list keyed by a secondary
 * type. GetAnimation tries the exact secondary entry first and then the entry keyed None. Both
 * lookups log an error and return null when nothing fits. Each new AnimationCombo seeds that None
 * entry, so the fallback slot exists by default.
 */
using UnityEngine;
using System.Collections.Generic;
using Prinelix.Utilities;

public class AnimationManager : Prinelix.Singleton<AnimationManager> {

    [SerializeField, HideInInspector]
    private List<AnimationCombo> _combos = new List<AnimationCombo>();
    public List<AnimationCombo> Combos { get { return _combos; } }

    public AnimationClip GetAnimation(Prinelix.InteractiveType primary, Prinelix.InteractiveType secondary) {
        // Find the super combo
        var superCombo = _combos.FirstOrDefault_NonAlloc((cmb, typ) => cmb.Type == typ, primary);
        if (superCombo != null) {
            // Find the two type combo
            var rval = superCombo.Combos.FirstOrDefault_NonAlloc((cmb, typ) => cmb.Type == typ, secondary);
            // An entry that matches but has a null clip counts as missing, and the lookup falls
            // through to the None entry.
            if (rval != null && rval.Value != null) {
                return rval.Value;
            }

            // Find the one type combo
            rval = superCombo.Combos.FirstOrDefault_NonAlloc((cmb, typ) => cmb.Type == typ, Prinelix.InteractiveType.None);
            if (rval != null && rval.Value != null) {
                return rval.Value;
            }
        }
        Debug.LogError("AnimationManager::GetAnimation(): No animation combo found for [" + primary.ToString() + "] [" + secondary.ToString() + "]");
        return null;
    }

    public AnimationClip GetIdleAnimation(Prinelix.InteractiveType primary) {
        // Find the super combo
        var superCombo = _combos.FirstOrDefault_NonAlloc((cmb, typ) => cmb.Type == typ, primary);
        if (superCombo != null && superCombo.IdleAnimation != null) {
            return superCombo.IdleAnimation;
        }
        Debug.LogError("AnimationManager::GetIdleAnimation(): No idle animation found for [" + primary.ToString() + "]");
        return null;
    }

    [System.Serializable]
    public class AnimationCombo {
        [SerializeField]
        private Prinelix.InteractiveType _type;
        public Prinelix.InteractiveType Type { get { return _type; } set { _type = value; } }
        [SerializeField]
        private string _typeId;
        public string TypeId { get { return _typeId; } set { _typeId = value; } }
        [SerializeField]
        private AnimationClip _idleAnimation;
        public AnimationClip IdleAnimation { get { return _idleAnimation; } set { _idleAnimation = value; } }
        [SerializeField]
        private List<AnimationTypeCombo> _combos;
        public List<AnimationTypeCombo> Combos { get { return _combos; } set { _combos = value; } }

        /// <summary>
        /// Seeds the None entry that GetAnimation uses as its fallback, with TypeId set to the enum
        /// name.
        /// </summary>
        public AnimationCombo() {
            // Add defaults
            _combos = new List<AnimationTypeCombo>() {
                new AnimationTypeCombo() {
                    Type = Prinelix.InteractiveType.None,
                    TypeId = Prinelix.InteractiveType.None.ToString()
                }
            };
        }
    }

    [System.Serializable]
    public class AnimationTypeCombo {
        [SerializeField]
        private Prinelix.InteractiveType _type;
        public Prinelix.InteractiveType Type { get { return _type; } set { _type = value; } }
        [SerializeField]
        private string _typeId;
        public string TypeId { get { return _typeId; } set { _typeId = value; } }
        [SerializeField]
        private AnimationClip _value;
        public AnimationClip Value { get { return _value; } set { _value = value; } }
    }
}
