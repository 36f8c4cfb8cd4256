// Stand-in for ClipperLib (Clipper polygon library, the version with jt*/et* names): the JoinType and EndType
// enums, and ToClipper2 to hand an offset on to the NuGet package Clipper2 (Clipper2Lib).
namespace ClipperLib
{
    public enum JoinType
    {
        jtSquare,
        jtRound,
        jtMiter,
    }

    public enum EndType
    {
        etClosedPolygon,
        etClosedLine,
        etOpenButt,
        etOpenSquare,
        etOpenRound,
    }

    public static class Clipper2Bridge
    {
        public static Clipper2Lib.JoinType ToClipper2(this JoinType joinType)
        {
            switch (joinType)
            {
                case JoinType.jtRound: return Clipper2Lib.JoinType.Round;
                case JoinType.jtMiter: return Clipper2Lib.JoinType.Miter;
                default: return Clipper2Lib.JoinType.Square;
            }
        }

        public static Clipper2Lib.EndType ToClipper2(this EndType endType)
        {
            switch (endType)
            {
                case EndType.etClosedLine: return Clipper2Lib.EndType.Joined;
                case EndType.etOpenButt: return Clipper2Lib.EndType.Butt;
                case EndType.etOpenSquare: return Clipper2Lib.EndType.Square;
                case EndType.etOpenRound: return Clipper2Lib.EndType.Round;
                default: return Clipper2Lib.EndType.Polygon;
            }
        }
    }
}
