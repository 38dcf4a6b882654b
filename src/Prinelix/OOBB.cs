using UnityEngine;

namespace Prinelix
{
   /// <summary>
   /// Oriented box built from a transform's axes and a full-size extent; Size is the whole width,
   /// not half.
   /// </summary>
   public struct OOBB
   {
      public readonly Vector3 Center;
      public readonly Vector3 Forward;
      public readonly Vector3 Right;
      public readonly Vector3 Up;
      public readonly Vector3 Size;

      public OOBB(Transform transform, Vector3 size)
      {
         Center = transform.position;
         Forward = transform.forward;
         Right = transform.right;
         Up = transform.up;
         Size = size;
      }

      /// <summary>
      /// Separating-axis test over the 15 candidate axes: both boxes' face normals and their nine
      /// pairwise edge cross products.
      /// </summary>
      public bool Intersects(OOBB oobb)
      {
         // Get all Axes
         Vector3[] vA = new Vector3[] { Forward, Right, Up, oobb.Forward, oobb.Right, oobb.Up, Vector3.Cross(Forward, oobb.Forward).normalized, Vector3.Cross(Forward, oobb.Right).normalized, Vector3.Cross(Forward, oobb.Up).normalized, Vector3.Cross(Right, oobb.Forward).normalized, Vector3.Cross(Right, oobb.Right).normalized, Vector3.Cross(Right, oobb.Up).normalized, Vector3.Cross(Up, oobb.Forward).normalized, Vector3.Cross(Up, oobb.Right).normalized, Vector3.Cross(Up, oobb.Up).normalized };

         // Get distance between boxes
         Vector3 T = Center - oobb.Center;

         // Declare vertices
         Vector3 A0 = 0.5f * (Right * Size.x + Up * Size.y + Forward * Size.z); // front-top-right
         Vector3 A1 = 0.5f * (Right * Size.x + Up * Size.y - Forward * Size.z); // rear-top-right
         Vector3 A2 = 0.5f * (Right * Size.x - Up * Size.y + Forward * Size.z); // front-bottom-right
         Vector3 A3 = 0.5f * (Right * Size.x - Up * Size.y - Forward * Size.z); // rear-bottom-right
         Vector3 B0 = 0.5f * (oobb.Right * oobb.Size.x + oobb.Up * oobb.Size.y + oobb.Forward * oobb.Size.z); // front-top-right
         Vector3 B1 = 0.5f * (oobb.Right * oobb.Size.x + oobb.Up * oobb.Size.y - oobb.Forward * oobb.Size.z); // rear-top-right
         Vector3 B2 = 0.5f * (oobb.Right * oobb.Size.x - oobb.Up * oobb.Size.y + oobb.Forward * oobb.Size.z); // front-bottom-right
         Vector3 B3 = 0.5f * (oobb.Right * oobb.Size.x - oobb.Up * oobb.Size.y - oobb.Forward * oobb.Size.z); // rear-bottom-right

         // Loop through 15 Axes
         float t; // Signed distance between the boxes centers
         float[] pA = new float[2]; // Projection intervals of Box A
         float[] pB = new float[2]; // Projection intervals of Box B
         float[] pA2 = new float[2]; // Projection intervals of Bot A
         float[] pB2 = new float[2]; // Projection intervals of Box B

         for (uint i = 0; i < 15; i++)
         {
            // Parallel edges give a zero cross product; that axis carries no information and is
            // skipped.
            if (vA[i] == Vector3.zero)
            {
               continue;
            }

            t = Vector3.Dot(T, vA[i]);

            pA[0] = Vector3.Dot(A0, vA[i]);
            pA[1] = Vector3.Dot(A1, vA[i]);
            pA2[0] = Vector3.Dot(A2, vA[i]);
            pA2[1] = Vector3.Dot(A3, vA[i]);

            pB[0] = Vector3.Dot(B0, vA[i]);
            pB[1] = Vector3.Dot(B1, vA[i]);
            pB2[0] = Vector3.Dot(B2, vA[i]);
            pB2[1] = Vector3.Dot(B3, vA[i]);

            // Intervals do not overlap, so there is no collision
            if (Mathf.Abs(t) > Mathf.Max(Mathf.Abs(pA[0]), Mathf.Abs(pA[1]), Mathf.Abs(pA2[0]), Mathf.Abs(pA2[1]))
               + Mathf.Max(Mathf.Abs(pB[0]), Mathf.Abs(pB[1]), Mathf.Abs(pB2[0]), Mathf.Abs(pB2[1])))
            {
               return false;
            }
         }

         // Intervals overlap for all 15 Axes, so Objects are colliding
         return true;
      }
   }
}
