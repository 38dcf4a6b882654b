using MEC;
using UnityEngine;
using UnityEngine.Events;

namespace Prinelix
{
   public class Interactive_SKINNABLE : InteractiveObject, ISkinnable, IDisintegratable, IBase, IHasCraftingType, INeedSkills
   {
      [Header("SKINNING")]
      [SerializeField]
      private SkinningRewardType _meatType;

      [SerializeField]
      private SkillType _skillRequired;

      [SerializeField]
      private bool _canSkin;

      [SerializeField]
      private int _quantity;

      [SerializeField]
      private int _leatherQuantity;

#if UNITY_EDITOR
      [Unity.Prefab.Inspector.DisableInInspector]
#endif
      [SerializeField, HideInInspector]
      private InteracterUnityEvent _onSkinned;

      #region INTERFACE_IMPLEMENTATIONS
      public SkinningRewardType MeatType => _meatType;
      public SkillType SkillRequired => _skillRequired;
      public bool CanSkin { get => _canSkin; set => _canSkin = value; }
      public int Quantity => _quantity;
      public int LeatherQuantity { get => _leatherQuantity; set => _leatherQuantity = value; }
      public int Skinned { get; set; }
      public int FailedAttempts { get; set; }
      public bool IsAlive { get; set; }
      public bool Disintegrating { get; set; }
      public InteracterUnityEvent OnSkinned => _onSkinned;
      #endregion

      public override Serialization.Json.JObject Save()
      {
         var data = base.Save();
         var skinnableData = this.SaveSkinnable();

         data.AddField("Skinnable", skinnableData);

         return data;
      }

      public override void Load(Serialization.Json.JObject data)
      {
         base.Load(data);

         var skinnableData = data.GetField("Skinnable");
         if (skinnableData != null)
         {
            this.LoadSkinnable(skinnableData);
         }
      }
   }
}
