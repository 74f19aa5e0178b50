using System;
using System.Reflection;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Collections;
using System.Globalization;
using UnityEngine;

namespace NorneRel.Data{

	/// <summary>
	/// Marks a type or field to choose the Scope passed to the flatten callback. A field's own
	/// attribute wins over its type's, and its type's wins over the default.
	/// </summary>
	public class DataScope : System.Attribute {
		private Scope _scope;
		public DataScope(Scope accessScope){
			_scope = accessScope;
		}

		public Scope scope {
			get{ return _scope; }
		}
	}

	/// <summary>
	/// Fields come once from the public fields of T. Properties and non-public fields are never
	/// converted.
	/// </summary>
	abstract public class DataConverter<T> where T : new() {
		protected FieldInfo[] fieldArr;
		protected string rootName;
		protected Scope defaultScope;
		public DataConverter( string rootName ) {
			Type type = typeof( T );
			this.rootName = rootName;
			fieldArr = type.GetFields( BindingFlags.Public | BindingFlags.Instance );
			// The root type's DataScope, or PRIVATE when it has none, is the scope for fields
			// without their own.
			defaultScope = ConverterUtility.GetScope( type, Scope.PRIVATE);
		}
	}

	public class ConvertToKV<T> : DataConverter<T> where T : new() 
	{
		private IDataSerializer serializer = DataSerializer.GetSerializer();
		public ConvertToKV( string rootName ) : base( rootName ) { }

		/// <summary>
		/// Makes one callback per leaf key. Keys join names with "-", so root "user", field "stats"
		/// and member "level" give "user-stats-level".
		/// </summary>
		public void Convert( T data, Action<string, object, Scope> callback ) {		

			if( data == null ) {
				Debug.LogWarning( string.Format("DataConverter<{0}> | data to flatten is null.", typeof( T ).ToString() ) );				
				return;
			}

			foreach ( FieldInfo field in fieldArr){
				var key = ConverterUtility.CreateKey( rootName, field.Name ); 
				RecursiveFlatten( key, field, data, callback, defaultScope );
			}
		}
		private string ObjectToString(System.Object member) {
			return serializer.Serialize(member);
		}
		private string ArrayToString(System.Object member) {
			var members = new List<string>();			   
			   // Strings and other non-primitive items go through the serializer, so a string is
			   // quoted and its commas stay inside it. Other primitives use the invariant culture,
			   // so 1.5 stays "1.5". The results are joined with commas inside brackets, so 1, 2, 3
			   // gives "[1,2,3]".
			   foreach (var item in (member as IEnumerable))
			   {
			   	string stringified;
			   	if (item == null || item is string || !ConverterUtility.IsPrimitive(item.GetType()))
			   	{
			   		stringified = serializer.Serialize(item);		   		
			   	}				   
			   	else
			   	{
			   		stringified = System.Convert.ToString(item, CultureInfo.InvariantCulture);
			   	}
			   	members.Add(stringified);
			   }			   
			   var memberString = String.Join(",",members.ToArray());
			   return "[" + memberString + "]";					   
		}


		private void RecursiveFlatten( string valueKey, FieldInfo field, object member, Action<string, object, Scope> callback, Scope defaultScope ) {
			Type type = field.FieldType;
			bool forceParse = field.GetCustomAttributes( typeof ( ForceParse ), false ).Length > 0 ;
			ConverterUtility.ConvertType convertType = ConverterUtility.GetConvertType( type );
			switch( convertType ) {
				case ConverterUtility.ConvertType.PRIMITIVE:
				{
					var value = field.GetValue( member );
					var scope = ConverterUtility.GetScope( field, defaultScope );
					callback( valueKey, value, scope );
					break;
				}
				case ConverterUtility.ConvertType.ARRAY:
				case ConverterUtility.ConvertType.LIST:
				{
					var field_array = field.GetValue( member );
					// A null collection is passed on as null, not as "[]".
					var jsonArray = "";
					if (field_array != null)
					{									
						jsonArray = ArrayToString(field_array);						
					}
					else
					{
						jsonArray = null;
					}
					var scope = ConverterUtility.GetScope( field, defaultScope );
					callback( valueKey, jsonArray, scope );
					break;
				}
				case ConverterUtility.ConvertType.DICTIONARY:
				{
					var value = field.GetValue( member );
					var stringValue =  ObjectToString(value);
					var scope = ConverterUtility.GetScope( field, defaultScope );
					callback( valueKey, stringValue, scope );
					break;
				}
				case ConverterUtility.ConvertType.OBJECT:
				{
					//Overriding this behavior by force parsing the object and its member into a string
					if( forceParse ) {
						var scope = ConverterUtility.GetScope( field, defaultScope );
						var fieldValue = field.GetValue( member );
						
						var value = ObjectToString(fieldValue);
						callback( valueKey, value, scope );
					} 
					else 
					{
						Type refinedType = type;
						var objectScope = ConverterUtility.GetScope( refinedType, defaultScope );
						FieldInfo[] refinedTypeFieldArray = refinedType.GetFields( BindingFlags.Public | BindingFlags.Instance );
						foreach ( FieldInfo refinedField in refinedTypeFieldArray){
							var key = ConverterUtility.CreateKey( valueKey, refinedField.Name );
							var refinedMemberValue = field.GetValue( member );
							if ( refinedMemberValue != null)
							{
								RecursiveFlatten( key, refinedField, refinedMemberValue, callback, objectScope );
							} 	
							else
							{
								// When the nested object is null, each member key still gets a
								// null value, with the outer field's scope.
								var scope = ConverterUtility.GetScope( field, defaultScope );									
								callback(key, null, scope);
							}
						}
					}
					break;
				}
			}
		}
	}


	public class ConvertToObject<T> : DataConverter<T> where T : new() {
        private IDataSerializer serializer = DataSerializer.GetSerializer();
		public ConvertToObject( string rootName ) : base( rootName ) { }

		/// <summary>
		/// kvCallback gives the stored string for a key, or null when the key is absent. If no key
		/// gave a value, default(T) is returned instead of an empty instance.
		/// </summary>
		public T ConvertTo( Func< string, string > kvCallback ) {		
			bool gotKeyFromKVStore = false;
			T afterData = new T();

            foreach (FieldInfo field in fieldArr) {
				var key = ConverterUtility.CreateKey( rootName, field.Name );
                gotKeyFromKVStore = RecursiveUnFlatten(key, field, afterData, kvCallback) || gotKeyFromKVStore;
            }

			if( gotKeyFromKVStore == true)
			{
                return afterData;
			} 
			else
			{	
                return default(T);
			}
		}
		private void ParseField(string key, FieldInfo field, object localData, string value) {
			// Convert.ChangeType parses the text, so it must match the field type, such as "12"
			// for an int.
			var field_value = System.Convert.ChangeType(value, field.FieldType);
			field.SetValue(localData, field_value);
		}
		private void ParseArrayField( string key, FieldInfo field, object localData, string value ) {
			var elementType = field.FieldType.GetElementType();
			//Split, will create an array of objects; quoted strings are read whole by the serializer
            string[] array = IsQuotedStringArray(elementType, value) ? (string[]) serializer.Deserialize(value, typeof(string[])) : ConverterUtility.Split(value);
			var isObjectFlag = !ConverterUtility.IsPrimitive( elementType );

			//parent type is the array
			//element type is the use to create an instance of the type
			//need the field.FieldType, NOT the element type.
			System.Array field_array = System.Array.CreateInstance( elementType, array.Length );
			for( int i=0;i<array.Length;i++){
				var object_value = ParseObject( isObjectFlag, array[i], elementType );
				field_array.SetValue(object_value, i);
			}
			field.SetValue(localData, field_array);
		}

		private object ParseObject(bool isObjectFlag, string rawString, Type elementType)
		{
			object final_value;
			if (isObjectFlag)
			{
				// Deserializes without a type first. The typed overload is used only when that
				// result does not already fit elementType.
				final_value = serializer.Deserialize(rawString);
				if (final_value == null || !elementType.IsAssignableFrom(final_value.GetType()))
				{
				    final_value = serializer.Deserialize(rawString, elementType);
				}
			}
			else {
				final_value = System.Convert.ChangeType(rawString, elementType, CultureInfo.InvariantCulture);

			}			
			return final_value;
		}
		private void ParseListField( string key, FieldInfo field, object localData, string value) {			
			var pls_list = field.GetValue(localData);
			var elementType = field.FieldType.GetGenericArguments()[0];			
			
			var isObjectFlag = !ConverterUtility.IsPrimitive( elementType );
			string[] list_of_elements;			
			if (isObjectFlag)
			{
				list_of_elements = ConverterUtility.Split(value);								
			} 
			else if (IsQuotedStringArray(elementType, value))
			{
				// Quoted strings are read whole by the serializer, so their commas stay inside them.
				list_of_elements = (string[]) serializer.Deserialize(value, typeof(string[]));
			}
			else
			{
				//DB serialize numbers into JSON array, let's not split them by "|"
                list_of_elements = ConverterUtility.Split(value, ',');
			}

			// Reuses a list already created by the new object, otherwise creates one of the
			// field's type.
			IList typed_list = pls_list as IList;
			if (typed_list != null)
			{
				// clear existing list
				typed_list.Clear();
			}
			else
			{
				// create new instance
				typed_list = Activator.CreateInstance(field.FieldType) as IList;
			}
			if (list_of_elements != null)
			{
				for (int i = 0; i < list_of_elements.Length; i++)
				{	
					var object_value = ParseObject( isObjectFlag, list_of_elements[i], elementType );					
					typed_list.Add(object_value);
				}
			}			
			field.SetValue(localData, typed_list);
		}

		// ArrayToString quotes every string, so a bracketed string list with a quote in it is JSON.
		private static bool IsQuotedStringArray(Type elementType, string value) {
			return elementType == typeof(string) && value.StartsWith("[") && value.Contains("\"");
		}

		private void ParseObjectField( string key, FieldInfo field, object localData, string value) {

			//if element is an object, fire off a JSON parser on the input string value.
			var field_type = field.FieldType;
			var isObjectFlag = !ConverterUtility.IsPrimitive( field_type );
			var object_value = ParseObject( isObjectFlag, value, field_type );
			field.SetValue(localData, object_value);

		}

		//returns true if any value was read from the key value store, false otherwise.
		private bool RecursiveUnFlatten( string key, FieldInfo field, object localData, Func<string, string> kvCallback) 
		{
			var locaDataHasBeenModified = false;
			var type = field.FieldType;
			ConverterUtility.ConvertType convertType = ConverterUtility.GetConvertType( type );
			bool forceParse = false;
			if (convertType == ConverterUtility.ConvertType.OBJECT)
			{							
				forceParse = field.GetCustomAttributes( typeof( ForceParse ), false ).Length > 0;
			}
			if ( convertType != ConverterUtility.ConvertType.OBJECT || forceParse)
			{
				var storedValue = kvCallback( key );
				if( storedValue != null ) {
					switch( convertType ) {
						case ConverterUtility.ConvertType.PRIMITIVE:
							// An empty string leaves a primitive at its default, but the key still
							// counts as read.
							if(!string.IsNullOrEmpty( storedValue ))
							{
								ParseField( key, field, localData, storedValue);
							}
							break;

						case ConverterUtility.ConvertType.ARRAY:
							ParseArrayField(key, field, localData, storedValue);
							break;
						
						case ConverterUtility.ConvertType.LIST:
							ParseListField(key, field, localData, storedValue);
							break;
						
						case ConverterUtility.ConvertType.OBJECT:
						case ConverterUtility.ConvertType.DICTIONARY:							
						default:
							// Dictionaries and force-parsed objects come back from the serializer
							// as whole values.
							ParseObjectField( key, field, localData, storedValue);
							break;
					}
					return true;
				} else {
					return false;
				}
			} 

            //handle nested objects (non array)
			//NOTE: we are assuming objects that aren't array nor primitives != dictionaries
			else 
			{			
				Type refinedType = type;
				FieldInfo[] refinedTypeFieldArray = refinedType.GetFields( BindingFlags.Public | BindingFlags.Instance );
				var nestedObject = field.GetValue(localData);
				if (nestedObject == null) {
					// The nested object is set on the parent only if one of its members was read.
					// When no key is found, the field stays as the constructor left it.
					nestedObject = Activator.CreateInstance(field.FieldType);
				}
				//Want to revert to the original localData if the nesting isn't
				//entirely working out						
				foreach ( FieldInfo refinedField in refinedTypeFieldArray) {
					var refinedKey = ConverterUtility.CreateKey( key, refinedField.Name );
                    locaDataHasBeenModified = RecursiveUnFlatten(refinedKey, refinedField, nestedObject, kvCallback) || locaDataHasBeenModified;
				}
				if (locaDataHasBeenModified)
				{
					field.SetValue( localData, nestedObject);
				}
			}
			return locaDataHasBeenModified;
		}
	}

	public class ConverterUtility{
		public enum ConvertType { PRIMITIVE, ARRAY, LIST, DICTIONARY, OBJECT };
		/// <summary>
		/// '|' is the older list format, which Split still reads. ',' is used when writing.
		/// </summary>
		private const char OLD_ARRAY_DELIMIETER = '|';
		private const char NEW_ARRAY_DELIMIETER = ',';
		private const char MEMBER_DELIMITER = '-';
		private static char ob = '{';
		private static char cb = '}';

		//assume both the root and the members are valid key strings made by the varieties of primitive types
		public static string CreateKey(string root, string name){
			return root + MEMBER_DELIMITER + name;
		}

		public static Scope GetScope(FieldInfo field, Scope defaultScope){
			object[] attrs = field.GetCustomAttributes( typeof(DataScope), true);

			if( attrs != null && attrs.Length > 0){
				 return (attrs[0] as DataScope).scope;
			} 

			return defaultScope;
		}

		public static Scope GetScope(Type type, Scope defaultScope){
			object[] attrs = type.GetCustomAttributes( typeof(DataScope), true);

			if( attrs != null && attrs.Length > 0){
				 return (attrs[0] as DataScope).scope;
			} 

			return defaultScope;
		}

		public static string ConcatMember(string member, string result){
			return member + NEW_ARRAY_DELIMIETER + result;
		}
		private static string[] SplitJsonArray(string value){
			//We're sure that the value starts with a "[" and ends with a "]"
			var refinedValue = value.Trim(new char[] { '[', ']'});
			//VERY SAFE FUNCTION TO CALL SPLIT ON, SINCE WE DIDN'T SPLIT, WE RETURN AN EMPTY ARRAY
			//IF THERE'S SOMETHING IN IT, WE'LL GET PARSE EXCEPTION ERRORS
			if (string.IsNullOrEmpty(refinedValue)) return new string[0];

			//split based on closedbrack and a succeeding comma.
			return Regex.Split(refinedValue, "(?<=\\}),");		
		}
		private static string[] SplitJsonArrayManually(string value){				
			//remove all the outter bracket
			var refinedValue = value.Trim(new char[] { '[', ']'});
			
			if (string.IsNullOrEmpty(refinedValue)) return new string[0];
			// Content that does not start with "{" is treated as primitives, so "[1,2]" gives "1"
			// and "2".
			if (!refinedValue.StartsWith("{")) {
				//we're dealing with a raw array
				return refinedValue.Split(',');
			}
			
			//we're dealing with an object array, split it by matching curly brackets
			var elements = new List<string>();			
			char curChar = refinedValue[0];
			int startIndex = 0;
			// Counts brace depth so nested braces inside an element do not end it. An element ends
			// when the depth returns to zero.
			int numOpenCurlyBracket = 1;
			for (int i = 1; i < refinedValue.Length; i++)
			{			
				curChar = refinedValue[i];
				if (curChar == ConverterUtility.ob)
				{
					numOpenCurlyBracket++;
				}
				else if (curChar == ConverterUtility.cb)
				{
					numOpenCurlyBracket--;
					if (numOpenCurlyBracket <= 0)
					{
						var substring = refinedValue.Substring(startIndex, (i - startIndex) + 1);  
						elements.Add(substring);

						// Expects exactly one character, the comma, between elements, as in "},{".
						// Anything else, such as "}, {", stops after the current element.
						if (i + 2 < refinedValue.Length && refinedValue[i+2] == ConverterUtility.ob)
						{
							// not the last element
							// skip the ","
							i += 2;
							numOpenCurlyBracket = 1;
							startIndex = i;								
						} else {
							break;
						}
					}
				}				
			}

			return elements.ToArray();
		}

		//Splits a string that is delimitered by '|' into an array
		public static string[] Split(string value){
			//split is called on both arrays that are raw data, and arrays that may
			//also be JSON
			if ( value.StartsWith("["))
			{
				// Bracketed input goes to the brace-matching splitter.
				return SplitJsonArrayManually( value );
			} 

			//VERY SAFE FUNCTION TO CALL SPLIT ON, SINCE WE DIDN'T SPLIT, WE RETURN AN EMPTY ARRAY
			//IF THERE'S SOMETHING IN IT, WE'LL GET PARSE EXCEPTION ERRORS
			else if (string.IsNullOrEmpty(value)) return new string[0];
			return value.Split( ConverterUtility.OLD_ARRAY_DELIMIETER );			
		}
		public static string[] Split(string value, char delimiter){
			if ( value.StartsWith("["))
			{
				var refinedValue = value.Trim(new char[] { '[', ']'});
				if (string.IsNullOrEmpty(refinedValue)) return new string[0];
				return refinedValue.Split(delimiter);
			} 

			//VERY SAFE FUNCTION TO CALL SPLIT ON, SINCE WE DIDN'T SPLIT, WE RETURN AN EMPTY ARRAY
			//IF THERE'S SOMETHING IN IT, WE'LL GET PARSE EXCEPTION ERRORS
			else if (string.IsNullOrEmpty(value)) return new string[0];
			return value.Split( ConverterUtility.OLD_ARRAY_DELIMIETER );			
		}

		//Helper Functions
		public static bool IsArray( Type type ){
			return type.IsArray;
		}

		public static bool IsDictionary( Type type ){
			return type.IsGenericType ? (type.GetGenericTypeDefinition() == typeof( Dictionary<,> ) ? true : false) : false;
		}

		public static bool IsList( Type type ){
			return type.IsGenericType ? (type.GetGenericTypeDefinition() == typeof( List<> ) ? true : false) : false;
		}

		public static bool IsPrimitive( Type type ){
			// string and DateTime count as primitive, so each is stored as a single value.
			return type.IsPrimitive || type.Equals( typeof( string ) ) || type.Equals( typeof(DateTime) ) ;
		}

		//Gets the type of a FieldInfo which utilizes this type to convert it to a string
		public static ConvertType GetConvertType( Type type ){
			// Checks run in this order. List and Dictionary match only their exact generic
			// definitions, so subclasses fall through to OBJECT.
			if( ConverterUtility.IsPrimitive( type ) ) {
				return ConvertType.PRIMITIVE;
			} else if( type.IsArray ) {
				return ConvertType.ARRAY;
			} else if( ConverterUtility.IsList( type ) ) {
				return ConvertType.LIST;
			} else if( ConverterUtility.IsDictionary( type ) ) {
				return ConvertType.DICTIONARY;
			} else {
				return ConvertType.OBJECT;
			}
		}
	}

	[AttributeUsage( AttributeTargets.Field, AllowMultiple = false )]
	public class ForceParse : System.Attribute {
		public ForceParse() {}
	}
}
