/*
 * A constructable farm plot that routes held-item interactions to its Plot component. Items are
 * checked in a fixed order: anything with a Plantable component is planted, a hoe clears the crop,
 * and a water container with servings waters it. Anything else falls back to the base interaction.
 * GetInteractionDescription picks a prompt for the same three cases. Plot's CropCreated event adds
 * the crop name as a display-name prefix, which a hoe clear removes. The plot's own state is saved
 * and loaded inside the base object's JSON.
 */
using Prinelix.DataStructures;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using Prinelix.Utilities.Reflection;
using System;
using UnityEngine;
using UnityEngine.Events;
using Prinelix;
using Prinelix.Crafting;

[RequireComponent(typeof(Plot))]
public class Farming_PLOT : ConstructionObject, IHaveAttribute
{
    [Header("ATTRIBUTE")]
    [SerializeField]
    private IconType _type;

    [PREFAB_PROCESSOR_GetComponent]
    [SerializeField]
    private Plot _plot;

    [HideInInspector]
    public InteracterUnityEvent Planted;
    [HideInInspector]
    public UnityEvent Watered;
    [HideInInspector]
    public UnityEvent Cleared;


    /// <summary>
    /// The hoe is tested first, so a hoe gets the clear prompt. The plant prompt appears only while
    /// the plot is not growing, and it appends the item's display name.
    /// </summary>
    public override string GetInteractionDescription(int playerId, IBase obj)
    {
        if (obj.IsNullOrDestroyed())
        {
            return string.Empty;
        }

        var interactiveType = obj.CraftingType.InteractiveType;
        if (interactiveType == InteractiveType.TOOLS_HOE)
        {
            return "ITEM_INTERACTION_DESCRIPTION_CLEAR";
        }
        if (IsRefillable(obj))
        {
            var foodObj = obj as InteractiveObject_FOOD;
            // An empty container (Servings 0) falls through to the plant check instead of showing
            // the water prompt.
            if (foodObj != null && foodObj.Servings > 0)
            {
                return "ITEM_INTERACTION_DESCRIPTION_WATER";
            }
        }
        if (!_plot.Growing && obj.gameObject.GetComponent<Plantable>() != null)
        {
            return "ITEM_INTERACTION_DESCRIPTION_PLANT " + obj.DisplayName;
        }

        return string.Empty;
    }

    IconType IHaveAttribute.Type => _type;

    /// <summary>
    /// The attribute value shown for this plot is the water level as normalized by Plot.
    /// </summary>
    float IHaveAttribute.GetValue()
    {
        return _plot.GetNormalizedWater();
    }

    protected override void Awake()
    {
        base.Awake();
        // Subscribed here and removed in OnDestroy, so a destroyed plot leaves no handler on the
        // Plot.
        _plot.CropCreated += Plot_CropCreated;
    }

    public override void OnDestroy()
    {
        if (_plot != null)
        {
            _plot.CropCreated -= Plot_CropCreated;
        }

        // Setting the UnityEvents to null drops any listeners attached to them.
        Planted = null;
        Watered = null;
        Cleared = null;
        base.OnDestroy();
    }
    private void Plot_CropCreated(PlantType type)
    {
        // Reads the DescriptionAttribute on the plant type value and adds "text - " as a prefix at
        // index 0.
        var text = type.GetAttribute<DescriptionAttribute>().Text;
        DisplayNamePrefixes.AddOrIgnore(text + " - ", 0);
    }

    public override bool InteractWithObject(IPlayer player, IBase obj)
    {
        var plantable = obj.gameObject.GetComponent<Plantable>();
        if (plantable != null)
        {
            // Plant returns false when the plot refuses. In that case the item is kept and no
            // event is raised.
            var result = _plot.Plant(plantable);
            if (result)
            {
                Prinelix.Events.EventManager.RaiseEvent(new CropPlantedEvent(transform.position, plantable.PlantType));
                // The planted item is taken from the player's hands only after a successful plant.
                player.Holder.ReleaseAndDestroy(obj as IPickupable);
                Planted?.Invoke(player);
            }
            return result;
        }

        if (obj is Constructable_HOE)
        {
            var result = _plot.ClearCrop();
            if (result)
            {
                // Removes the crop-name prefix added by Plot_CropCreated.
                DisplayNamePrefixes.Clear();
                Cleared?.Invoke();
            }
            return result;
        }

        if(IsRefillable(obj))
        {
            var foodObj = obj as InteractiveObject_FOOD;
            if (foodObj != null && foodObj.Servings > 0)
            {
                // Each successful watering passes 4 to WaterCrop and costs one serving; a failed
                // watering keeps the serving.
                var result = _plot.WaterCrop(4);
                if (result)
                {
                    foodObj.Servings--;
                    Watered?.Invoke();
                }
                return result;
            }
            // A container with no servings ends the interaction here instead of reaching the base
            // Interact.
            return false;
        }

        return Interact(player);
    }

    public override void Place()
    {
        base.Place();
        // Base placement runs before the Plot is told it has been placed.
        _plot.Place();
    }

    private bool IsRefillable(IBase obj)
    {
        var interactiveType = obj.CraftingType.InteractiveType;
        return interactiveType == InteractiveType.FOOD_WATER_BOTTLE ||
               interactiveType == InteractiveType.FOOD_WATER_SKIN ||
               interactiveType == InteractiveType.FOOD_COCONUT_FLASK;
    }

    public override JObject Save()
    {
        var result = base.Save();
        // Plot errors are logged and swallowed, so the base object's data is still returned. The
        // Plot field is left out when the plot returns null.
        try
        {
            var plotData = _plot.Save();
            if (plotData != null)
            {
                result.AddField("Plot", plotData);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Farming_PLOT::Save:: Error saving plot.\n" + ex);
        }
        return result;
    }

    public override void Load(JObject data)
    {
        base.Load(data);
        // A missing or null Plot field leaves the plot as it is. Load errors are logged without
        // stopping the rest of loading.
        try
        {
            var plotData = data.GetField("Plot");
            if (plotData != null && !plotData.IsNull())
            {
                _plot.Load(plotData);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Farming_PLOT::Load:: Error loading plot.\n" + ex);
        }
    }
}
