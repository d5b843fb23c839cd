/*
 * Enums for polygon clipping: boolean operation type, subject or clip role, fill rule, and join
 * and end styles, plus two internal edge enums.
 */
#define use_int32 // comment out to use 64bit integers


namespace ClipperLib
{
    public enum ClipType { ctIntersection, ctUnion, ctDifference, ctXor };
    public enum PolyType { ptSubject, ptClip };
    public enum PolyFillType { pftEvenOdd, pftNonZero, pftPositive, pftNegative };
    public enum JoinType { jtSquare, jtRound, jtMiter };

    //used internally ...
    enum EdgeSide { esLeft, esRight };
    public enum EndType { etClosedPolygon, etClosedLine, etOpenButt, etOpenSquare, etOpenRound };
    enum Direction { dRightToLeft, dLeftToRight };
}
