/*
 * Declares the contract for a record-based business component: preparing and binding data, reading
 * and writing field values by numeric object id, moving between records, and editing, saving or
 * cancelling records and order lines. Most calls return an int status code. SearchMethod picks
 * which end of an ordered search a lookup starts from.
 */
namespace Selletec.ErpLink.VismaGlobal
{
    public interface IComponentProvider
    {
        int bcEstablishData();

        int bcBindData();

        object bcGetValue( int iObjectID );

        string bcGetStr( int iObjectID );

        void bcSetValue( int iObjectID, object varValue );

        void bcSetInt( int iObjectID, int iValue );

        void bcSetValueFromStr( int iObjectID, string bstrValue );

        void bcSetOrderStr( string bstrOrder );

        int bcUpdateStr( int iObjectID, string bstrValue );

        int bcPostRoutine( int iObjectID );

        int bcAddNew();

        void bcInitData();

        int bcIncrementPrimaryKey();

        int bcNewRecord();

        int bcFetchEqual();

        int bcFetchEqualEx( object varrObjectIDs, int fEdit );

        int bcFetchNext( int fEdit );

        int bcFetchPrevious( int fEdit );

        int bcEdit();

        int bcUpdate();

        int bcSetInitialValues();

        int bcGetKeyField();

        int bcSaveRecord();

        int bcCancelRecord();

        string bcGetMessageText( int iMessageID );

        int bcGetNoOfLines();

        int bcChangeLine( int iLineNo );

        int bcSaveAndFinish();

        int bcCancelAndFinish();

        int bcFetchExistingOrder( string bstrOrderNo );

        int bcInitNewOrder( string orderNo );

        int bcDeleteLine( int iLineNo );

        int bcFetchLast( int fEdit );

        int bcFetchFirst( int fEdit );

        bool bcUpdateSums( bool add, int iObjectId );

        /// <summary>
        /// Callers in this codebase treat any non-zero result as no matching record, and on zero
        /// read fields from the record the component now holds.
        /// </summary>
        int GetFirstFifoRecord( int warehouceNo, string articleId );

        int bcGetNoOfInsertedLines();
    }

    /// <summary>
    /// GetValue in the transformation extension also accepts these member names as plain strings.
    /// </summary>
    public enum SearchMethod
    {
        FetchFirst,
        FetchLast,
    }
}
