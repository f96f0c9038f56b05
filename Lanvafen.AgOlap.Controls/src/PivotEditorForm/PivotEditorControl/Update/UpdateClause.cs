/*
 * Describes a write-back of one cube cell as an UpdateClause: the target tuple, the new value as a
 * string and the old value. The tuple is kept as a dictionary, and its MDX string and expression
 * are built on first request and cached. CreateDeleteClauses turns updatable, non-null cells into
 * clauses that set the value to "0".
 */
using System.Collections.Generic;
using System.Linq;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Mdx;
using garsaNex.Core.Monads;
namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Update
{
    /// <summary>
    /// Wraps the tuple dictionary and builds TupleString and TupleExpression lazily, once each,
    /// from that dictionary.
    /// </summary>
    class UpdateClauseTuple
    {
        private readonly IDictionary<string, string> _tupleDictionary;
        private MdxTupleExpression _tupleExpression;
        private string _tupleString;

        public UpdateClauseTuple(CellData cellData)
        {
            _tupleDictionary = cellData.GetTupleDictionary();
        }

        public UpdateClauseTuple(IDictionary<string, string> tupleDictionary)
        {
            _tupleDictionary = tupleDictionary;
        }

        /// <summary>
        /// Cached after the first read, so later changes to the shared dictionary do not show in
        /// the string.
        /// </summary>
        public string TupleString
        {
            get { return _tupleString ?? (_tupleString = _tupleDictionary.GetTupleString()); }
        }

        public IDictionary<string, string> TupleDictionary
        {
            get { return _tupleDictionary; }
        }

        public MdxTupleExpression TupleExpression
        {
            get { return _tupleExpression ?? (_tupleExpression = _tupleDictionary.GetTupleExpression()); }
        }
    }

    /// <summary>
    /// Instances come only from Create, since the constructor is private.
    /// </summary>
    public class UpdateClause
    {
        private UpdateClause()
        {
        }

        private UpdateClauseTuple TupleInt { get; set; }

        public MdxTupleExpression Tuple
        {
            get { return TupleInt.TupleExpression; }
        }

        public IDictionary<string, string> TupleDictionary
        {
            get { return TupleInt.TupleDictionary; }
        }

        public string TupleString
        {
            get { return TupleInt.TupleString; }
        }

        public string NewValue { get; set; }

        /// <summary>
        /// The tuple, the new value and the old value are stored exactly as passed.
        /// </summary>
        internal static UpdateClause Create(UpdateClauseTuple tuple, string newValue, object oldValue)
        {
            var updateClause = new UpdateClause
            {
                NewValue = newValue,
                TupleInt = tuple,
                OldValue = oldValue
            };
            return updateClause;
        }

        public object OldValue { get; set; }

        /// <summary>
        /// Deferred LINQ: clauses are built when the result is enumerated, and each enumeration
        /// creates new UpdateClause and tuple objects.
        /// </summary>
        public static IEnumerable<UpdateClause> CreateDeleteClauses(IEnumerable<CellData> cells)
        {
            // Keeps cells whose Value passes the Return check, CanUpdate with a non-null inner
            // Value, and false is the fallback, so a cell with no Value is skipped.
            return cells.Where(c => c.Value.Return(v => v.CanUpdate && v.Value != null, false))
                .Select(c => Create(new UpdateClauseTuple(c), "0", c.Value.Value));
        }
    }
}
