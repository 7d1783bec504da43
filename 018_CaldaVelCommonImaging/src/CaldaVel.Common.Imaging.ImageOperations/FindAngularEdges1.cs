/*
 * Finds four straight, possibly tilted edges of an object in an 8-bit indexed image pair, and
 * exposes them as lines, as two bounding rectangles and as a quadrangle. The instance ExecuteImpl
 * forwards its settings to the static ExecuteImpl, which searches the left, bottom, right and top
 * edges in that order. Each search starts from endpoints of the edges already found, and
 * afterwards shared corners are snapped together. Every search runs FindEdge8bpp, which scores
 * candidate lines by sampling the second image with one SampleLine and counting pixels valued 128
 * to 255. Left, Top, Right and Bottom are filled only by ExecuteImpl, so the rectangle and
 * quadrangle properties must be read after it has run.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;

namespace CaldaVel.Common.Imaging.ImageOperations
{
    public class FindAngularEdges : ImageOperationBase
    {
        /// <summary>
        /// Scale of the search: FindEdge8bpp derives from it its tilt step (resolution/50), its
        /// band half-width (resolution/100) and its acceptance threshold (twice resolution/2), so
        /// 300 gives 6, 3 and 300.
        /// </summary>
        private float m_Resolution;
        /// <summary>
        /// The sides of this rectangle are the first guesses for all four edges.
        /// </summary>
        private Rectangle m_BegRect;

        /// <summary>
        /// Written by ExecuteImpl through out parameters, with endpoints adjusted there so that
        /// adjacent edges share corner coordinates.
        /// </summary>
        private Line m_Left;
        private Line m_Top;
        private Line m_Right;
        private Line m_Bottom;

        public FindAngularEdges()
        { }
        
        public FindAngularEdges(float resolution, Rectangle begRect)
        {
            m_Resolution = resolution;
            m_BegRect = begRect;
        }

        public float Resolution
        {
            get { return m_Resolution; }
            set { m_Resolution = value; }
        }

        public Rectangle BegRect
        {
            get { return m_BegRect; }
            set { m_BegRect = value; }
        }

        public Line Left
        {
            get { return m_Left; }
            set { m_Left = value; }
        }

        public Line Top
        {
            get { return m_Top; }
            set { m_Top = value; }
        }

        public Line Right
        {
            get { return m_Right; }
            set { m_Right = value; }
        }

        public Line Bottom
        {
            get { return m_Bottom; }
            set { m_Bottom = value; }
        }

        /// <summary>
        /// For each side it takes the endpoint lying further toward the centre, and it adds 1 so
        /// that width and height count pixels inclusively. For example, Left X values 10 and 14 and
        /// Right X values 200 and 196 give X 14 and width 196 - 14 + 1 = 183.
        /// </summary>
        public Rectangle InnerRectangle
        {
            get
            {
                int outerLeft = Math.Max(Left.X1, Left.X2);
                int outerTop = Math.Max(Top.Y1, Top.Y2);
                int outerRight = Math.Min(Right.X1, Right.X2);
                int outerBottom = Math.Min(Bottom.Y1, Bottom.Y2);
                return new Rectangle(outerLeft, outerTop,
                    (outerRight - outerLeft) + 1, (outerBottom - outerTop) + 1);
            }
        }

        /// <summary>
        /// Takes the outermost endpoint on each side, with the same inclusive +1 sizing as
        /// InnerRectangle.
        /// </summary>
        public Rectangle OuterRectangle
        {
            get
            {
                int outerLeft = Math.Min(Left.X1, Left.X2);
                int outerTop = Math.Min(Top.Y1, Top.Y2);
                int outerRight = Math.Max(Right.X1, Right.X2);
                int outerBottom = Math.Max(Bottom.Y1, Bottom.Y2);
                return new Rectangle(outerLeft, outerTop, 
                    (outerRight - outerLeft) + 1, (outerBottom - outerTop) + 1);
            }
        }

        /// <summary>
        /// Built from the start of Left, the end of Top, the start of Bottom and the end of Right,
        /// which are the endpoints ExecuteImpl joins to a neighbouring edge.
        /// </summary>
        public Quadrangle Quadrangle
        {
            get { return new Quadrangle(Left.Point1, Top.Point2, Bottom.Point1, Right.Point2); }
        }

        #region ImageOperationBase Override

        /// <summary>
        /// The result type is Other because the findings are kept in the four edge properties
        /// rather than written to a result image.
        /// </summary>
        public override ImageOpOperandsType OperandsType
        {
            get { return ImageOpOperandsType.Unary; }
        }

        public override ImageOpResultType ResultType
        {
            get { return ImageOpResultType.Other; }
        }

        public override ImageOpOperationType OperationType
        {
            get { return ImageOpOperationType.None; }
        }

        public override void ExecuteImpl(
            BitmapData source1,
            BitmapData source2,
            System.Drawing.Size sourceSize,
            Point source1Offset,
            Point source2Offset,
            BitmapData result,
            Point resultOffset)
        {
            // The instance fields are passed as out targets, so all four edges are replaced on
            // every run.
            FindAngularEdges.ExecuteImpl(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset, m_Resolution, this.BegRect, out m_Left, out m_Top, out m_Right, out m_Bottom);
        }

        #endregion

        public static void ExecuteImpl(
            BitmapData source1,
            BitmapData source2,
            System.Drawing.Size sourceSize,
            Point source1Offset,
            Point source2Offset,
            BitmapData result,
            Point resultOffset,
            float resolution,
            Rectangle begRect,
            out Line left,
            out Line top,
            out Line right,
            out Line bottom)
        {

            // Only 8-bit indexed input is handled and any other format throws. The format is
            // checked on the first image, while the edge samples are read from the second.
            switch (source1.PixelFormat)
            {
                case PixelFormat.Format8bppIndexed:

                    // The left search starts from the vertical left side of begRect.
                    left = FindEdge8bpp(source1, source2, sourceSize, source1Offset, resolution, Direction.Left,
                        new Line(begRect.Left, begRect.Top, begRect.Left, begRect.Bottom));
                    // Starts at the lower x of the found left edge and spans to begRect's right
                    // side along its bottom.
                    bottom = FindEdge8bpp(source1, source2, sourceSize, source1Offset, resolution, Direction.Bottom,
                        new Line(left.X2, begRect.Bottom, begRect.Right, begRect.Bottom));
                    // Moves the left edge's lower end to the bottom edge's starting y, so the two
                    // meet at one corner.
                    left.Y2 = bottom.Y1;
                    // The right search runs down to the bottom edge's end y. Afterwards bottom.X2
                    // is moved to the right edge's lower x to close that corner.
                    right = FindEdge8bpp(source1, source2, sourceSize, source1Offset, resolution, Direction.Right,
                        new Line(begRect.Right, begRect.Top, begRect.Right, bottom.Y2));
                    bottom.X2 = right.X2;
                    // The top search spans between the upper x values of the found left and right
                    // edges. The next two assignments then move those edges' upper ends to the top
                    // edge's y values.
                    top = FindEdge8bpp(source1, source2, sourceSize, source1Offset, resolution, Direction.Top,
                        new Line(left.X1, begRect.Top, right.X1, begRect.Top));
                    left.Y1 = top.Y1;
                    right.Y1 = top.Y2;
                    break;

                default:
                    throw new CaldaVelException("Unsupported pixel type {0} in MeanStdDev image operation", source1.PixelFormat);
            }
        }

        /// <summary>
        /// Hill-climbs from begLine toward the line with the most edge pixels. Each round moves the
        /// two ends of the current best line independently by -step..step across its axis. Each
        /// candidate is scored as the sum of counts over 2*nearX+1 parallel copies one pixel apart.
        /// The highest band score is adopted if it beats the previous best. When nothing improves,
        /// the search takes the candidate whose own line has the highest count. It stops only if
        /// that count reaches diamLimit*2, and it runs at most 25 rounds.
        /// </summary>
        private static Line FindEdge8bpp(
            BitmapData imageData,
            BitmapData edgeData,
            System.Drawing.Size sourceSize,
            Point sourceOffset,
            float resolution,
            Direction direction,
            Line begLine)
        {
            // Left and right edges are near-vertical lines whose x ends move, while top and bottom
            // edges are near-horizontal lines whose y ends move.
            Axis axis;
            switch (direction)
            {
                case Direction.Left:
                    axis = Axis.Vertical;
                    break;
                case Direction.Top:
                    axis = Axis.Horizontal;
                    break;
                case Direction.Right:
                    axis = Axis.Vertical;
                    break;
                case Direction.Bottom:
                    axis = Axis.Horizontal;
                    break;
                default:
                    throw new CaldaVelException("Invalid Edge Direction");
            }
            // This one SampleLine is reused for every measurement, so its buffer is reallocated
            // only when a longer line comes along.
            SampleLine edgeLine = new SampleLine();

            Line lineCoord = new Line(begLine);
            Line bestLine = new Line(begLine);
            Line sampleLine = new Line(begLine);

            // hashEdgeCnt caches each single line's count for the whole search, so later rounds do
            // not resample. hashCoordSum holds band scores for the current round only.
            Hashtable hashEdgeCnt = new Hashtable();
            Hashtable hashCoordSum = new Hashtable();

            int[] edgeCount = new int[1];
            int lineTotal = 0;
            int bestLineTotal = 0;
            // Integer truncation applies here. Resolution 300 gives step 6, nearX 3 and diamLimit
            // 150. A resolution below 50 gives step 0, which leaves the untilted line as the only
            // candidate.
            int step = (int)((float)resolution / 50f);
            int nearX = (int)((float)resolution / 100f);
            int diamLimit = (int)((float)resolution / 2f);

  
            bool checkNeighbor = true;
            // Each round evaluates (2*step+1)^2 end offsets, which is 169 for step 6.
            for (int z = 0; z < 25 && checkNeighbor == true; z++)
            {
                for (int r = -step; r <= step; r++)
                {
                    for (int c = -step; c <= step; c++)
                    {
                        lineTotal = 0;
                        if (axis == Axis.Vertical)
                        {
                            // r moves the first end and c the second, so r != c tilts the line and
                            // r == c shifts it parallel.
                            lineCoord.X1 = bestLine.X1 + r;
                            lineCoord.X2 = bestLine.X2 + c;
                            lineCoord.Y1 = bestLine.Y1;
                            lineCoord.Y2 = bestLine.Y2;
                        }
                        else if (axis == Axis.Horizontal)
                        {
                            lineCoord.X1 = bestLine.X1;
                            lineCoord.X2 = bestLine.X2;
                            lineCoord.Y1 = bestLine.Y1 + r;
                            lineCoord.Y2 = bestLine.Y2 + c;
                        }

                        switch (direction)
                        {
                            case Direction.Left:
                                // An end closer than nearX to the border is pulled back to nearX
                                // and slid along the line by the overshoot times step. With nearX
                                // 3 and step 6, X1 = 1 becomes 3 and Y1 grows by 12.
                                if (lineCoord.X1 < nearX)
                                {
                                    lineCoord.Y1 += ((nearX - lineCoord.X1) * step);
                                    lineCoord.X1 = nearX;
                                }
                                if (lineCoord.X2 < nearX)
                                {
                                    lineCoord.Y2 -= ((nearX - lineCoord.X2) * step);
                                    lineCoord.X2 = nearX;
                                }
                                break;

                            case Direction.Top:
                                if (lineCoord.Y1 < nearX)
                                {
                                    lineCoord.X1 += ((nearX - lineCoord.Y1) * step);
                                    lineCoord.Y1 = nearX;
                                }
                                if (lineCoord.Y2 < nearX)
                                {
                                    lineCoord.X2 -= ((nearX - lineCoord.Y2) * step);
                                    lineCoord.Y2 = nearX;
                                }
                                break;

                            case Direction.Right:
                                // The far limit uses the source offset and size, keeping ends
                                // nearX pixels inside the right border. The bottom case works the
                                // same way.
                                int right = sourceOffset.X + sourceSize.Width - nearX - 1;
                                if (lineCoord.X1 > right)
                                {
                                    lineCoord.Y1 += ((lineCoord.X1 - right) * step);
                                    lineCoord.X1 = right;
                                }
                                if (lineCoord.X2 > right)
                                {
                                    lineCoord.Y2 -= ((lineCoord.X2 - right) * step);
                                    lineCoord.X2 = right;
                                }
                                break;

                            case Direction.Bottom:
                                int bottom = sourceOffset.Y + sourceSize.Height - nearX - 1;
                                if (lineCoord.Y1 > bottom)
                                {
                                    lineCoord.X1 += ((lineCoord.Y1 - bottom) * step);
                                    lineCoord.Y1 = bottom;
                                }
                                if (lineCoord.Y2 > bottom)
                                {
                                    lineCoord.X2 -= ((lineCoord.Y2 - bottom) * step);
                                    lineCoord.Y2 = bottom;
                                }
                                break;
                            default:
                                throw new CaldaVelException("Invalid Edge Direction");
                        }
                        // Candidates whose coordinates were already scored this round are skipped.
                        if (!hashCoordSum.Contains(lineCoord))
                        {
                            for (int x = -nearX; x <= nearX; x++)
                            {
                                // displace by x
                                if (axis == Axis.Vertical)
                                {
                                    sampleLine.X1 = lineCoord.X1 + x;
                                    sampleLine.X2 = lineCoord.X2 + x;
                                    sampleLine.Y1 = lineCoord.Y1;
                                    sampleLine.Y2 = lineCoord.Y2;
                                }
                                else if (axis == Axis.Horizontal)
                                {
                                    sampleLine.X1 = lineCoord.X1;
                                    sampleLine.X2 = lineCoord.X2;
                                    sampleLine.Y1 = lineCoord.Y1 + x;
                                    sampleLine.Y2 = lineCoord.Y2 + x;
                                }
                                // Each parallel line's count of pixels in 128..255 comes from the
                                // cache, or else from a fresh sample that is then cached.
                                if (hashEdgeCnt.Contains(sampleLine))
                                    lineTotal += (int)hashEdgeCnt[sampleLine];
                                else
                                {
                                    edgeLine.Point1 = sampleLine.Point1;
                                    edgeLine.Point2 = sampleLine.Point2;
                                    // Offsets are empty, so the line coordinates are read relative
                                    // to edgeData's first pixel, with sourceSize as bounds.
                                    edgeLine.ExecuteImpl(edgeData, null, sourceSize, System.Drawing.Point.Empty, System.Drawing.Point.Empty, null, System.Drawing.Point.Empty);
                                    edgeCount = edgeLine.CountInRange(128, 255);
                                    lineTotal += edgeCount[0];

                                    hashEdgeCnt.Add(sampleLine, edgeCount[0]);
                                }

                            }
                            hashCoordSum.Add(lineCoord, lineTotal);
                        }
                    }
                }
                checkNeighbor = false;
                // The winner is the candidate whose band total exceeds the best total carried over
                // from earlier rounds, and any improvement forces another round. Ties are resolved
                // by Hashtable enumeration order.
                foreach (DictionaryEntry entry in hashCoordSum)
                {
                    if ((int)entry.Value > bestLineTotal)
                    {
                        bestLine = (Line)entry.Key;
                        bestLineTotal = (int)entry.Value;
                        checkNeighbor = true;
                    }
                }
                if (!checkNeighbor)
                {
                    // From here on, bestLineTotal holds a single-line count, and the next round's
                    // band totals must beat it.
                    bestLineTotal = 0;
                    Line bestSingleLine = new Line(bestLine);
                    foreach (DictionaryEntry entry in hashCoordSum)
                    {
                        // The undisplaced copy (x = 0) of every candidate was cached while
                        // scoring, so this lookup finds it.
                        lineTotal = (int)hashEdgeCnt[(Line)entry.Key];
                        if (lineTotal > bestLineTotal)
                        {
                            bestLineTotal = lineTotal;
                            bestSingleLine = (Line)entry.Key;
                        }
                    }
                    bestLine = bestSingleLine;

                    // A best single line with fewer than diamLimit*2 matching pixels (300 for
                    // resolution 300) keeps the search going.
                    if (bestLineTotal < diamLimit * 2)
                        checkNeighbor = true;
                }
                // Every candidate in the next round is rescored around the new centre, while
                // per-line counts stay cached.
                hashCoordSum.Clear();
            }
            // If 25 rounds pass without acceptance, the last chosen line is returned as it is.
            return bestLine;
        }
    }
}
