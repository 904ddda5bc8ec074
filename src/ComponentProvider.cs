/*
 * Forwards every call made through IComponentProvider to the component object passed to the
 * constructor, keeping the interface's member names except for one. The object is held as dynamic,
 * so each call is bound by name at run time rather than checked when compiling. Methods whose
 * target uses ref or out parameters are turned into plain parameters and return values. No state
 * is kept beyond the wrapped object, so call order is whatever the component itself requires.
 */
using System;

using Selletec.ErpLink.Common;

namespace Selletec.ErpLink.VismaGlobal
{
    /// <summary>
    ///     Wrapper class for event callers.
    /// </summary>
    /// <remarks>
    ///     Provides a bridge to the Visma Global API.
    /// </remarks>
    public class ComponentProvider : IComponentProvider
    {
        /// <summary>
        /// Held as dynamic, so a misspelled member or wrong argument count only fails at run time,
        /// when that call is made.
        /// </summary>
        private readonly dynamic _component;

        /// <summary>
        ///     Initializes a new instance of the <see cref="ComponentProvider"/> class.
        /// </summary>
        /// <param name="component">COM server, provided by Visma Global Event Interface.</param>
        /// <exception cref="ArgumentNullException">
        ///     Visma Global Component is <see langword="null"/>.
        /// </exception>
        public ComponentProvider(object component)
        {
            // Rejecting null here makes a missing component fail at construction instead of at the
            // first forwarded call.
            if (component == null) { throw new ArgumentNullException("component"); }

            _component = component;
        }

        #region General BC

        public int bcEstablishData() { return _component.bcEstablishData(); }
        public int bcBindData() { return _component.bcBindData(); }
        /// <summary>
        /// The target takes the value by reference, so the local parameter is passed with ref; any
        /// change the component makes to it stays in the local and is not returned to the caller.
        /// </summary>
        public void bcSetValue(int iObjectID, object varValue) { _component.bcSetValue(iObjectID, ref varValue); }
        public void bcSetInt(int iObjectID, int iValue) { _component.bcSetInt(iObjectID, iValue); }
        public void bcSetValueFromStr(int iObjectID, string bstrValue) { _component.bcSetValueFromStr(iObjectID, bstrValue); }
        public int bcUpdateStr(int iObjectID, string bstrValue) { return _component.bcUpdateStr(iObjectID, bstrValue); }
        /// <summary>
        /// The component returns the value through an out parameter; it is captured in a local and
        /// handed back as the return value.
        /// </summary>
        public object bcGetValue(int iObjectID) { object result; _component.bcGetValue(iObjectID, out result); return result; }
        public string bcGetStr(int iObjectID) { return _component.bcGetStr(iObjectID); }
        public int bcPostRoutine(int iObjectID) { int result; _component.bcPostRoutine(iObjectID, out result); return result; }
        public int bcAddNew() { return _component.bcAddNew(); }
        public void bcInitData() { _component.bcInitData(); }
        public int bcNewRecord() { return _component.bcNewRecord(); }
        public int bcIncrementPrimaryKey() { return _component.bcIncrementPrimaryKey(); }
        public void bcSetOrderStr(string bstrOrder) { _component.bcSetOrderStr(bstrOrder); }
        public int bcFetchEqual() { return _component.bcFetchEqual(); }
        /// <summary>
        /// The array of object IDs is passed by ref to match the target's signature; any change to
        /// it is not seen by the caller.
        /// </summary>
        public int bcFetchEqualEx(object varrObjectIDs, int fEdit) { return _component.bcFetchEqualEx(ref varrObjectIDs, fEdit); }
        public int bcFetchNext(int fEdit) { return _component.bcFetchNext(fEdit); }
        public int bcFetchPrevious(int fEdit) { return _component.bcFetchPrevious(fEdit); }
        public int bcEdit() { return _component.bcEdit(); }
        public int bcUpdate() { return _component.bcUpdate(); }
        public int bcSetInitialValues() { return _component.bcSetInitialValues(); }
        public int bcGetKeyField() { return _component.bcGetKeyField(); }
        public int bcSaveRecord() { return _component.bcSaveRecord(); }
        public int bcCancelRecord() { return _component.bcCancelRecord(); }
        public string bcGetMessageText(int iMessageID) { return _component.bcGetMessageText(iMessageID); }
        public int bcFetchLast(int fEdit) { return _component.bcFetchLast(fEdit); }
        public int bcFetchFirst(int fEdit) { return _component.bcFetchFirst(fEdit); }
        public int bcGetNoOfLines() { return _component.bcGetNoOfLines(); }
        public int bcInitNewOrder(string orderNo) { return _component.bcInitNewOrder(orderNo); }
        public int bcChangeLine(int iLineNo) { return _component.bcChangeLine(iLineNo); }
        public int bcDeleteLine(int iLineNo) { return _component.bcDeleteLine(iLineNo); }
        /// <summary>
        /// The numeric result is turned into a bool: 1 gives true, and any other value, such as 0
        /// or -1, gives false.
        /// </summary>
        public bool bcUpdateSums(bool add, int iObjectId) { return _component.bcUpdateSums(add, iObjectId) == 1; }
        public int bcSaveAndFinish() { return _component.bcSaveAndFinish(); }
        public int bcCancelAndFinish() { return _component.bcCancelAndFinish(); }
        public int bcFetchExistingOrder(string bstrOrderNo) { return _component.bcFetchExistingOrder(bstrOrderNo); }
        /// <summary>
        /// Unlike the other members, the public name has no bc prefix but calls
        /// bcGetFirstFifoRecord, so renaming either side breaks the link only at run time.
        /// </summary>
        public int GetFirstFifoRecord(int warehouseNo, string articleNo) { return _component.bcGetFirstFifoRecord(warehouseNo, articleNo); }
        public int bcGetNoOfInsertedLines() { return _component.bcGetNoOfInsertedLines(); }

        #endregion General BC
    }
}
