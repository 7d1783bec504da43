/*
 * Builds odd-sized square byte masks indexed [x, y], each returned with its centre and size.
 */
using System;
using System.Linq;
using System.Drawing;

namespace CaldaVel.Common.Imaging
{
    public static class SpatialMasks
    {
        // creates a square 0/1 mask, with '0' sets in the center
        public static void CreateMask(int size, int set, out byte[,] mask,
                out Point maskCenter, out Size maskSize)
        {
            if (size % 2 == 0) {
                throw new Exception("Only odd mask sizes allowed!");
            }

            mask = new byte[size, size];
            float offset = size / 2f;
            // For odd sizes, Ceiling(size / 2) - 1 is the middle index: size 5 gives 2.5, ceiling
            // 3, centre 2.
            maskCenter = new Point((int)Math.Ceiling(offset) - 1,
                    (int)Math.Ceiling(offset) - 1);

            maskSize = new Size(size, size);
            for (int y = 0; y < size; y++) {
                for (int x = 0; x < size; x++) {
                    // Cells outside a square reaching set - 1 from the centre become 1, leaving a
                    // zero core of side 2 * set - 1: size 5 with set 2 gives a 3 by 3 core; set 0
                    // or less gives all ones.
                    if (((x < maskCenter.X - set + 1) || (y < maskCenter.Y - set + 1))
                            || ((x > maskCenter.X + set - 1) || (y > maskCenter.Y + set - 1)))
                    {
                        mask[x, y] = 1;
                    }
                }
            }
        }

        /// <summary>
        /// Creates the diamond mask.
        /// </summary>
        /// <param name="size">The size.</param>
        /// <param name="mask">The mask.</param>
        /// <param name="maskCenter">The mask center.</param>
        /// <param name="maskSize">Size of the mask.</param>
        public static void CreateMaskDiamond(int size, out byte[,] mask, out Point maskCenter, out Size maskSize)
        {
            if (size % 2 == 0) {
                throw new Exception("Only odd mask sizes allowed!");
            }

            mask = new byte[size, size];
            float offset = size / 2f;
            maskCenter = new Point((int)Math.Ceiling(offset) - 1,
                    (int)Math.Ceiling(offset) - 1);

            maskSize = new Size(size, size);

            for (int y = 0; y < size; y++) {
                int d1 = Math.Min(y, size - y - 1);
                for (int x = 0; x < size; x++) {
                    int d2 = Math.Min(x, size - x - 1);
                    // d1 and d2 are distances to the nearest edge; a cell becomes 1 when their sum
                    // reaches the centre index, so for size 5 corner (0, 0) stays 0 while (0, 2)
                    // and the centre are 1.
                    if (d1 + d2 >= maskCenter.X) {
                        mask[x, y] = 1;
                    }
                }
            }
        }
    }
}
