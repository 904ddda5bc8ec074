/*
 * Wraps one component from a ComponentFactory and exposes typed field reads, record navigation and
 * equality search over its bc* calls. The constructor normalizes the name, so "BC_X" and "X" both
 * open component "BC_X" and use field enum "X_Properties". Fetch and find methods turn the
 * component's integer result into a bool, with zero meaning success. Results are logged only when
 * detailed logging is on, while a throwing call is always logged and then rethrown.
 */
using System;
using System.Linq;
using log4net;

namespace Selletec.ErpLink.VismaGlobal
{
   internal class ComponentWrapper
	{
      private const string COMPONENT_API_PREFIX = "BC_";
      private const string FIELD_ENUM_SUFFIX = "_Properties";

		private static readonly ILog _log = LogManager.GetLogger( typeof( ComponentWrapper ) );
      
		private readonly string _name;
      private readonly bool _detailedLog;

      private readonly IComponentProvider _component;

      private string DefaultEnumName { get { return _name + FIELD_ENUM_SUFFIX; } }

      public ComponentWrapper( ComponentFactory factory, string name, bool detailedLog )
      {
	      if ( factory == null )
		      throw new ArgumentNullException( "factory" );

	      if ( string.IsNullOrEmpty( name ) )
		      throw new ArgumentNullException( "name" );

	      // The prefix is stripped ignoring case: "bc_Customer" and "Customer" both give _name
	      // "Customer", so the component requested is "BC_Customer" and the default enum is
	      // "Customer_Properties".
	      _name = name.StartsWith( COMPONENT_API_PREFIX, StringComparison.OrdinalIgnoreCase ) ?
		      name.Substring( COMPONENT_API_PREFIX.Length ) : name;
	      
	      _component = factory.GetComponent( COMPONENT_API_PREFIX + _name );
	      _detailedLog = detailedLog;
      }

	   /// <summary>
	   /// A null enumName falls back to DefaultEnumName, and the field name is then resolved inside
	   /// that enum type.
	   /// </summary>
	   public Enum ParseFieldEnum( string fieldName, string enumName )
      {
	      return ComponentHelper.ParseFieldEnum( ComponentHelper.GetEnumType( enumName ?? DefaultEnumName ), fieldName );
      }

      public object GetValue( string fieldName, string enumName )
	   {
		   var field = ParseFieldEnum( fieldName, enumName );
		   return GetValue( field );
	   }

      public object GetValue( Enum field )
      {
	      try
         {
            // The component addresses fields by the enum member's integer value, not by its name.
            var value = _component.bcGetValue( Convert.ToInt32( field ) );
				
				if ( _detailedLog )
					_log.DebugFormat( "{0}.GetValue( {1} ) = {2}", _name, field, value );

            return value;
         }
         catch ( Exception )
         {
				// The failure path logs the call without a value, and the bare throw keeps the
				// original stack trace.
				_log.DebugFormat( "{0}.GetValue( {1} )", _name, field );
            throw;
         }
      }

      public bool FetchFirst( bool edit = false )
      {
	      // The component takes the edit flag as an int: true becomes 1 and false becomes 0.
	      int editInt = Convert.ToInt32( edit );

	      try
         {
				var value = _component.bcFetchFirst( editInt );
				
				if ( _detailedLog )
					_log.DebugFormat( "{0}.FetchFirst( {1} ) = {2}", _name, editInt, value );

				// A result of 0 counts as a record fetched; any other code returns false.
				return value == 0;
         }
         catch ( Exception )
         {
				_log.DebugFormat( "{0}.FetchFirst( {1} )", _name, editInt );
            throw;
         }
      }

      public bool FetchNext( bool edit = false )
      {
	      int editInt = Convert.ToInt32( edit );

	      try
         {
				var value = _component.bcFetchNext( editInt );
				
				if ( _detailedLog )
					_log.DebugFormat( "{0}.FetchNext( {1} ) = {2}", _name, editInt, value );

				return value == 0;
         }
         catch ( Exception )
         {
				_log.DebugFormat( "{0}.FetchNext( {1} )", _name, editInt );
            throw;
         }
      }

      public bool FetchLast( bool edit = false )
      {
	      int editInt = Convert.ToInt32( edit );

	      try
         {
				var value = _component.bcFetchLast( editInt );

				if (_detailedLog) 
					_log.DebugFormat("{0}.FetchLast( {1} ) = {2}", _name, editInt, value);

				return value == 0;
         }
         catch ( Exception )
         {
				_log.DebugFormat("{0}.FetchLast( {1} )", _name, editInt);
            throw;
         }
      }

      /// <summary>
      /// The order expression is applied before any fetch so that it decides which record counts as
      /// first or last. A non-empty filter takes precedence and searchMethod is then ignored; with
      /// no filter, any method other than FetchFirst or FetchLast returns false without fetching.
      /// </summary>
      public bool Find( Filter filter, string orderExpression, SearchMethod searchMethod )
      {
	      if ( orderExpression != null )
		      _component.bcSetOrderStr( orderExpression );

	      if ( !Filter.IsNullOrEmpty( filter ) )
		      return FindByFilter( filter );

	      switch ( searchMethod )
	      {
		      case SearchMethod.FetchFirst:
			      return FetchFirst();

		      case SearchMethod.FetchLast:
			      return FetchLast();
	      }

	      return false;
      }

      public bool FindByFilter( Filter filter, bool edit = false )
      {
	      // Every filter value must be set on the component before bcFetchEqualEx runs. The fields
	      // array lists the same items in the same order, so a filter with two items sets two
	      // values and then matches on those two field ids.
	      filter.Items.ForEach( SetFilterItem );

	      int editInt = Convert.ToInt32( edit );
	      int[] fields = filter.Items.Select( i => i.FieldId ).ToArray();

	      try
	      {
		      int value = _component.bcFetchEqualEx( fields, editInt );

		      if ( _detailedLog )
					_log.DebugFormat( "{0}.bcFetchEqualEx( [], {1} ) = {2}", _name, editInt, value );

		      return value == 0;
	      }
	      catch ( Exception )
	      {
		      _log.DebugFormat( "{0}.bcFetchEqualEx( [], {1} )", _name, editInt );
		      throw;
	      }
      }

		/// <summary>
		/// The value is handed over as a string through bcSetValueFromStr rather than as a typed
		/// value.
		/// </summary>
		private void SetFilterItem( FilterItem item )
		{
			if ( _detailedLog )
				_log.DebugFormat( "{0}.bcSetValueFromStr( {1}, {2} )", _name, item.Field, item.Value );

			_component.bcSetValueFromStr( item.FieldId, item.Value );
		}
   }
}
