/*
 * HashVector snaps a 2D position to a grid and uses the resulting cell as its identity.
 * GetHashCode scales each coordinate by 1000 * hashScale, rounds it, adds a fixed offset and
 * hashes the pair. Both == and Equals compare the rounded cells, so colliding hashes never make
 * two cells equal.
 */
using System;
using UnityEngine;

namespace Galnefen {
    public struct HashVector {
        public Vector2 vector;
        /// <summary>
        /// Cell size is 1 / (1000 * hashScale) units: at 1 the cells are 0.001 apart, and at 0.001
        /// they are one unit apart.
        /// </summary>
        public float hashScale; // 1 hash per N units, round 1mm tiges
        public HashVector(float hashScale = 1) {
            vector = Vector2.zero;
            this.hashScale = hashScale;
        }
        public HashVector(Vector2 vector, float hashScale = 1) {
            this.vector = vector;
            this.hashScale = hashScale;
        }
        public override string ToString() {
            return $"({Mathf.RoundToInt(vector.x)}, {Mathf.RoundToInt(vector.y)} / {GetHashCode()})";
        }
        /// <summary>
        /// Equality is decided by the cell alone, so two positions that round into the same cell
        /// are equal.
        /// </summary>
        public static bool operator ==(HashVector a, HashVector b) {
            return (Cell(a.vector, a.hashScale) == Cell(b.vector, b.hashScale));
        }
        public static bool operator !=(HashVector a, HashVector b) {
            return !(a == b);
        }
        public override bool Equals(object obj) {
            if (obj == null) {
                return false;
            }
            if (obj is HashVector) {
                return this == (HashVector)obj;
            }
            // A bare Vector2 is snapped with this instance's hashScale, so whether they are equal
            // depends on the scale of the HashVector side.
            if (obj is Vector2) {
                return Cell(vector, hashScale) == Cell((Vector2)obj, hashScale);
            }
            return false;
        }
        private static (int, int) Cell(Vector2 position, float hashScale) {
            return (Mathf.RoundToInt(position.x * 1000 * hashScale), Mathf.RoundToInt(position.y * 1000 * hashScale));
        }
        public override int GetHashCode() {
            return GetHashCode(vector, hashScale);
        }
        /// <summary>
        /// Example with hashScale 1: (0.0004, 0) and (0.0001, 0) scale to 0.4 and 0.1, both round
        /// to 0, and both give the same hash.
        /// </summary>
        public static int GetHashCode(Vector2 position, float hashScale = 1) {
            var (x, y) = Cell(position, hashScale);
            return (Tuple.Create(x + 1073741823, y + 1073741823)).GetHashCode();
        }
    }
}
