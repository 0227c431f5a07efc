/*
 * A module type code and description, plus whether piece counts are recorded and how many pieces
 * make a whole module.
 */
namespace MemberAccess.Core.Models.ModuleTracking
{
    public class ModuleType
    {
        public string TypeCode { get; set; }
        public string Description { get; set; }
        public bool RecordNumberOfPieces { get; set; }
        public int PiecesForWholeModule { get; set; }
    }
}
