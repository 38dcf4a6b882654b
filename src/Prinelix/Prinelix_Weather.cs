namespace Prinelix
{
    using UnityEngine;
    /// <summary>
    /// `Current` is a static class containing functions to calculate knots and KmH, taking its direction from the `Wind` class.
    /// </summary>
    public static class Current
    {
        // Properties...
        #region Properties...
        /// <summary>
        /// `Knots` is a static constant variable returning a `float`.
        /// </summary>
        public static float Knots => 1f;

        /// <summary>
        /// `KmH` is a static variable returning the knots converted to km/h as a `float`.
        /// </summary>
        public static float KmH => Knots * 1.852f;

        /// <summary>
        /// `Angle` is a static variable returning the wind angle as a `float`.
        /// </summary>
        public static float Angle => Wind.Angle;

        /// <summary>
        /// `Direction` is a static variable returning the wind direction as a `Vector3` type.
        /// </summary>
        public static Vector3 Direction => Wind.Direction;
        #endregion

        // Implementation...
        #region Implementation...
        /// <summary>
        /// `GetVelocity` is static return function with a return type of `Vector3` which returns
        /// the direction multiplied by the KM/h converted to m/s, scaled by the frame time.
        /// </summary>
        public static Vector3 GetVelocity()
        {
            // Gives the metres moved this frame. 1 knot is 1.852 km/h, which divided by 3.6 is
            // about 0.514 m/s; at 60 fps that is about 0.0086 m per frame.
            return Direction * (KmH / 3.6f * Time.deltaTime);
        }
        #endregion
    }

    /// <summary>
    /// `Wind` is a static class containing functions to calculate KmH and an angle
    /// necassary for manipulating a `Direction` Vector.
    /// </summary>
    public static class Wind
    {
        // Properties...
        #region Properties...
        /// <summary>
        /// `KmH` is a static constant variable returning a `float`.
        /// </summary>
        public static float KmH => 9f;

        /// <summary>
        /// `Angle` is the wind angle in degrees, wrapped to the range 0 to 360.
        /// </summary>
        public static float Angle
        {
            // Accessors...
            #region Accessors...
            get => _angle;
            // Values outside the range jump to the far end rather than wrapping by 360. For
            // example, 365 and 720 become 0, -5 becomes 360, and 360 itself is kept.
            set
            {
                _angle = value;
                if (_angle > 360f)
                {
                    _angle = 0f;
                }
                if (_angle < 0f)
                {
                    _angle = 360f;
                }
            }
            #endregion
        }
        
        /// <summary>
        /// `Direction` is the normalized horizontal direction derived from the `Angle`.
        /// </summary>
        public static Vector3 Direction
        {
            // Accessors...
            #region Accessors...
            get
            {
                var rad = Angle * Mathf.PI / 180;
                // 0 degrees points along -X and 90 degrees along +Z. At 305 degrees this gives
                // roughly (-0.574, 0, -0.819).
                var x = -Mathf.Cos(rad);
                var z = Mathf.Sin(rad);
                var dir = new Vector3(x, 0, z);
                // Cos and sin already give unit length here, so normalizing only absorbs rounding.
                return dir.normalized;
            }
            #endregion
        }
        #endregion

        // Implementation...
        #region Implementation...
        /// <summary>
        /// `GetVelocity` is static return function with a return type of `Vector3` which returns
        /// the direction multiplied by the KM/h converted to m/s, scaled by the frame time.
        /// </summary>
        public static Vector3 GetVelocity()
        {
            // 9 km/h is 2.5 m/s, so at 60 fps each step is about 0.042 m.
            return Direction * (KmH / 3.6f * Time.deltaTime);
        }
        #endregion

        // Data...
        #region Data...
        private static float _angle = 305f;
        #endregion
    }
}
