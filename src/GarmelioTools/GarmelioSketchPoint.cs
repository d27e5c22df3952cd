/*
 * Holds one sketch point as a name plus coordinates; two points are equal when X, Y and Z match
 * exactly, whatever their names.
 */
using System;

namespace galtaNo.GarmelioTools
{
    [Serializable]
    public class GarmelioSketchPoint
    {
        public string Name { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public override bool Equals(object other)
        {
            GarmelioSketchPoint dOther = other as GarmelioSketchPoint;
            if (dOther == null) return false;
            if (X != dOther.X || Y != dOther.Y || Z != dOther.Z) return false;
            return true;
        }
        public override int GetHashCode()
        {
            // Every point hashes to the same value, which stays consistent with an Equals that
            // ignores Name.
            return 0;
        }
    }
}
