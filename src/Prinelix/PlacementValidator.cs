/*
 * Defines checks that accept or reject a placement; the spawner keeps a placement only if every
 * validator in its list returns true. Some ignore the placement and depend only on game mode,
 * graphics preset or DirectX 11 support. The others compare the placement's height, or the
 * StrandedWorld terrain height at its position, against limits from the settings or fixed values.
 */
using Renmelia;

using Sirenix.OdinInspector;

using UnityEngine;

namespace Prinelix
{
    public abstract class PlacementValidator : SerializedScriptableObject
    {
        public abstract bool ValidatePlacement( Placement placement, IPlacementSettings settings );
    }

    public class CoopValidator : PlacementValidator
    {
        public override bool ValidatePlacement( Placement placement, IPlacementSettings settings )
        {
            // Outside local co-op every placement passes. In local co-op the result depends only
            // on the graphics preset.
            var mode = Game.Mode;
            if ( !mode.IsLocalCoop() )
            {
                return true;
            }
            var quality = Options.GraphicsSettings.Preset;
            return quality.HigherThan( Quality_Preset.HIGH );
        }
    }

    public class DirectX11PlacementValidator : PlacementValidator
    {
        public override bool ValidatePlacement( Placement placement, IPlacementSettings settings )
        {
            return SystemSpecs.CheckDirectX11Support() && 
                Options.GraphicsSettings.Preset.HigherThan( Quality_Preset.MEDIUM );
        }
    }

    public class HeightIsInRange : PlacementValidator
    {
        public override bool ValidatePlacement( Placement placement, IPlacementSettings settings )
        {
            float minHeight = settings.MinimumWorldHeight + settings.Size.y / 2f;
            float maxHeight = settings.MaximumWorldHeight - settings.Size.y / 2f;
            // Uses strict bounds inside the world limits, inset by half the object's height.
            // Limits -10 and 10 with Size.y 4 accept y strictly between -8 and 8.
            return placement.Position.y > minHeight && placement.Position.y < maxHeight;
        }
    }

    public class PrefabSizeFitsBetweenTerrainAndOcean : PlacementValidator
    {
        public override bool ValidatePlacement( Placement placement, IPlacementSettings settings )
        {
            float oceanHeight = 0;
            // With no StrandedWorld instance the height is taken as -100. The check passes when
            // terrain height plus object height stays below 0: height -5 with Size.y 3 gives -2
            // and passes, while Size.y 6 gives 1 and fails.
            var height = Singleton<StrandedWorld>.Instance != null ? Singleton<StrandedWorld>.Instance.GetHeight( placement.Position ) : -100;
            var size = settings.Size.y;
            return ( height + size ) < oceanHeight;
        }
    }

    public class TerrainIsBelowPlacement : PlacementValidator
    {
        public override bool ValidatePlacement( Placement placement, IPlacementSettings settings )
        {
            var height = Singleton<StrandedWorld>.Instance != null ? Singleton<StrandedWorld>.Instance.GetHeight( placement.Position ) : -100;
            // Passes when the placement is strictly above the terrain at its x/z.
            return placement.Position.y > height;
        }
    }

    public class TerrainIsIslandHeightAtPlacement : PlacementValidator
    {
        public override bool ValidatePlacement( Placement placement, IPlacementSettings settings )
        {
            // Unlike the other terrain checks, this one fails outright when there is no
            // StrandedWorld instance. Otherwise the terrain must be above -20.
            if ( Singleton<StrandedWorld>.Instance == null )
            {
                return false;
            }
            var height = Singleton<StrandedWorld>.Instance.GetHeight( placement.Position );
            const float ISLAND_HEIGHT = -20;
            return height > ISLAND_HEIGHT;
        }
    }

    public class TerrainIsMinimumHeightAtPlacement : PlacementValidator
    {
        public override bool ValidatePlacement( Placement placement, IPlacementSettings settings )
        {
            var height = Singleton<StrandedWorld>.Instance != null ? Singleton<StrandedWorld>.Instance.GetHeight( placement.Position ) : -100;
            return height > settings.MinimumWorldHeight;
        }
    }
}
