/*
 * Represents a skinnable carcass ragdoll that stores skinning rewards and progress and persists
 * both, alongside per-limb physics state, through the IRagdoll and skinnable save helpers.
 */
using UnityEngine;
using Prinelix;
using Prinelix.Serialization.Json;
using Prinelix.Crafting;

public class InteractiveObject_RAGDOLL : InteractiveObject, 
    IRagdoll, ISkinnable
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

    /// <summary>
    /// Hidden in the Inspector but still serialized, so its listeners persist with the prefab.
    /// </summary>
    [SerializeField, HideInInspector] 
    private InteracterUnityEvent _onSkinned;
    
    [PREFAB_PROCESSOR_GetComponentsInChildren]
    [SerializeField]
    private RagdollChild[] _ragdollChildren;

    public SkinningRewardType MeatType => _meatType;
    public SkillType SkillRequired => _skillRequired;
    public bool CanSkin { get => _canSkin; set => _canSkin = value; }
    public int Quantity => _quantity;

    public int LeatherQuantity { get => _leatherQuantity; set => _leatherQuantity = value; }
    
    public int Skinned { get; set; }
    public int FailedAttempts { get; set; }
    public bool Disintegrating { get; set; }
    public InteracterUnityEvent OnSkinned => _onSkinned;
    public RagdollChild[] RagdollChildren => _ragdollChildren;

    public override JObject Save()
    {
        JObject data = base.Save();
        var ragdolls = this.SaveRagdoll();
        // Ragdoll and skinnable data are stored under the Ragdolls and Skinnable fields, which
        // Load reads back by the same names.
        data.AddField("Ragdolls", ragdolls);
        JObject skinnable = this.SaveSkinnable();
        data.AddField("Skinnable", skinnable);

        return data;
    }

    public override void Load(JObject data)
    {
        base.Load(data);

        // Each field is optional; a missing one is skipped and leaves the current values.
        var skinnable = data.GetField("Skinnable");
        if (skinnable != null)
        { 
            this.LoadSkinnable(skinnable);
        }

        var ragdollData = data.GetField("Ragdolls");
        if (ragdollData != null)
        {
            // Skinning state is restored at once, while the limb restore is queued on the loader's
            // PhysicalLoading list; if restoring a limb throws, LoadRagdoll destroys the object.
            LevelLoader.CurrentLoader.PhysicalLoading.Add(() => { this.LoadRagdoll(ragdollData); });
        }
    }
}
