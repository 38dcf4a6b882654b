/*
 * Extension methods give any ISkinnable shared skinning, saving and loading. Skin starts
 * disintegration and then raises OnSkinned with the player. SaveSkinnable writes five fields into
 * a JObject, and LoadSkinnable reads them back; a missing key leaves the current value unchanged.
 */
namespace Prinelix
{
   using Serialization.Json;

   /// <summary>
   /// A mixin based component for an entity that can be skinned.
   /// </summary>
   public static class ISkinnableMixins
   {
      public static void Skin(this ISkinnable skinnable, IPlayer player)
      {
         // Disintegrate returns after starting its coroutine, so OnSkinned listeners run before
         // the object is destroyed three seconds later.
         skinnable.Disintegrate();
         skinnable.OnSkinned?.Invoke(player);
      }

      public static JObject SaveSkinnable(this ISkinnable skinnable)
      {
         var data = new JObject();

         data.AddField("CanSkin", skinnable.CanSkin);
         // Integer counts are stored as floats and read back with GetValue<int> in LoadSkinnable.
         data.AddField("Skinned", (float)skinnable.Skinned);
         data.AddField("LeatherQuantity", (float)skinnable.LeatherQuantity);
         data.AddField("Failed", (float)skinnable.FailedAttempts);

         data.AddField("Disintegrating", skinnable.Disintegrating);

         return data;
      }

      public static void LoadSkinnable(this ISkinnable skinnable, JObject data)
      {
         var canSkin = data.GetField("CanSkin");
         if (canSkin != null)
         {
            skinnable.CanSkin = canSkin.GetValue<bool>();
         }

         var skinned = data.GetField("Skinned");
         if (skinned != null)
         {
            skinnable.Skinned = skinned.GetValue<int>();
         }

         var leatherQuation = data.GetField("LeatherQuantity");
         if (leatherQuation != null)
         {
            skinnable.LeatherQuantity = leatherQuation.GetValue<int>();
         }

         var needsCutting = data.GetField("Failed");
         if (needsCutting != null)
         {
            skinnable.FailedAttempts = needsCutting.GetValue<int>();
         }

         var disintegrating = data.GetField("Disintegrating");

         if (disintegrating != null)
         {
            skinnable.Disintegrating = disintegrating.GetValue<bool>();
            // An object saved mid-disintegration is destroyed at once on load instead of replaying
            // the fade.
            if (skinnable.Disintegrating)
            {
               skinnable.Destroy();
            }
         }
      }
   }
}
