/*
 * Declares the native entry points of the ifcengine library and adds thin managed wrappers around
 * some of them. The calls cover model files (create, open, save, header items), schema lookups,
 * attribute reads and writes by index or by name, aggregates, geometry generation, the OWL-style
 * class, property and instance calls, and creation of instances, ADBs and aggregates. Wrappers
 * cast Model, Item and Entity to the raw long handle the engine expects. When they read text, they
 * ask for SdaiType.Unicode and copy the returned wide-string pointer with Marshal.PtrToStringUni.
 * The class keeps no state of its own beyond the library name constant; models, instances and
 * aggregates live inside the engine and are reached only through the long or IntPtr handles
 * returned here. A model handle from a create or open call is what the later model-level calls
 * take.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;

namespace Cyritor.Bim.Ifc.Engine
{
	#pragma warning disable 1591
	/// <summary>
	/// Static class holding every P/Invoke declaration; each attribute names IFCENGINEDDL, so the
	/// runtime must be able to load that library when one of these methods is first called.
	/// Declarations without an EntryPoint bind to a native export with the same name as the C#
	/// method.
	/// </summary>
	public static class Core
	{
		/// <summary>
		/// the engine dll
		/// </summary>
		public const string IFCENGINEDDL = "ifcengine.dll";

		/// <summary>
		/// String overload: CharSet.Unicode marshals both names as UTF-16 wide strings. The byte[]
		/// overload below passes the array's bytes as they are, so the caller decides the encoding
		/// and supplies any terminator the engine reads up to.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiCreateModelBN", CharSet = CharSet.Unicode, SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long SdaiCreateModelBN(long repository, string fileName, string schemaName);

		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiCreateModelBN", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long SdaiCreateModelBN(long repository, byte[] fileName, byte[] schemaName);
		/// <summary>
		/// Private byte-array form of the Unicode export. The public string form below marshals
		/// both arguments as LPWStr.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiCreateModelBNUnicode", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		private static extern long SdaiCreateModelBNUnicode(long repository, [MarshalAs(UnmanagedType.LPArray)] byte[] fileName, [MarshalAs(UnmanagedType.LPArray)] byte[] schemaName);
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiCreateModelBNUnicode", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long SdaiCreateModelBNUnicode(long repository, [MarshalAs(UnmanagedType.LPWStr)] string fileName, [MarshalAs(UnmanagedType.LPWStr)] string schemaName);



		/// <summary>
		/// Same pair of string and byte-array overloads as the create call, for opening an existing
		/// file against a schema. The result is the long handle that the model-level calls later
		/// take.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiOpenModelBN", CharSet = CharSet.Unicode, SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long SdaiOpenModelBN(long repository, string fileName, string schemaName);

		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiOpenModelBN", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long SdaiOpenModelBN(long repository, byte[] fileName, byte[] schemaName);
		/// <summary>
		/// Private byte-array form of the Unicode open export. The internal string form below
		/// marshals both arguments as LPWStr.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiOpenModelBNUnicode", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		private static extern long SdaiOpenModelBNUnicode(long repository, [MarshalAs(UnmanagedType.LPArray)] byte[] fileName, [MarshalAs(UnmanagedType.LPArray)] byte[] schemaName);
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiOpenModelBNUnicode", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long SdaiOpenModelBNUnicode(long repository, [MarshalAs(UnmanagedType.LPWStr)] string fileName, [MarshalAs(UnmanagedType.LPWStr)] string schemaName);

		/// <summary>
		/// Writes the model to the given file. The string form marshals the name as a wide string;
		/// the byte[] form passes raw bytes.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiSaveModelBN", CharSet = CharSet.Unicode, SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SdaiSaveModelBN(long model, string fileName);

		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiSaveModelBN", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SdaiSaveModelBN(long model, byte[] fileName);
		/// <summary>
		/// Unicode save export, with the file name marshalled explicitly as LPWStr.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiSaveModelBNUnicode", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SdaiSaveModelBNUnicode(long model, [MarshalAs(UnmanagedType.LPWStr)] string fileName);

		/// <summary>
		/// XML save: the same string and byte[] overload pattern as the plain save.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiSaveModelAsXmlBN", CharSet = CharSet.Unicode, SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SdaiSaveModelAsXmlBN(long model, string fileName);

		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiSaveModelAsXmlBN", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SdaiSaveModelAsXmlBN(long model, byte[] fileName);
		/// <summary>
		/// The Unicode XML variant is declared only with a byte[] file name, so the caller must
		/// encode the name itself.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiSaveModelAsXmlBNUnicode", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SdaiSaveModelAsXmlBNUnicode(long model, byte[] fileName);

		/// <summary>
		/// Simple-XML save: the same overload pattern as the XML save above.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiSaveModelAsSimpleXmlBN", CharSet = CharSet.Unicode, SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SdaiSaveModelAsSimpleXmlBN(long model, string fileName);

		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiSaveModelAsSimpleXmlBN", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SdaiSaveModelAsSimpleXmlBN(long model, byte[] fileName);
		/// <summary>
		/// The Unicode simple-XML variant also takes only a byte[] file name.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiSaveModelAsSimpleXmlBNUnicode", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SdaiSaveModelAsSimpleXmlBNUnicode(long model, byte[] fileName);

		/// <summary>
		/// Looks up a schema entity by name within a model. The returned long is the kind of entity
		/// handle the EngiGetEntity* calls and SdaiGetEntityExtent accept.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiGetEntity", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long SdaiGetEntity(long model, [MarshalAs(UnmanagedType.LPWStr)] string entityName);

		/// <summary>
		/// Private raw export: the engine writes a pointer to the argument name, in the form
		/// requested by valueType, into argumentName.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "engiGetEntityArgumentName", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		private static extern void EngiGetEntityArgumentName(long entity, long index, SdaiType valueType, out IntPtr argumentName);
		/// <summary>
		/// Asks for the name in Unicode form and copies the engine-owned buffer into a managed
		/// string. PtrToStringUni returns null if the pointer comes back as zero, and the buffer
		/// itself is not freed here.
		/// </summary>
		internal static string EngiGetEntityArgumentName(Entity entity, long index)
		{
			IntPtr ptr = IntPtr.Zero;
			EngiGetEntityArgumentName((long)entity, index, SdaiType.Unicode, out ptr);
			return Marshal.PtrToStringUni(ptr);
		}

		/// <summary>
		/// Private raw export. The argument type is passed by ref, so the engine overwrites the
		/// caller's value.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "engiGetEntityArgumentType", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		private static extern void EngiGetEntityArgumentType(long entity, long index, ref SdaiType argumentType);
		/// <summary>
		/// Seeds the result with SdaiType.String before the call; that value is returned unchanged
		/// if the engine does not write one.
		/// </summary>
		internal static SdaiType EngiGetEntityArgumentType(Entity entity, long index)
		{
			SdaiType sdaiType = SdaiType.String;
			EngiGetEntityArgumentType((long)entity, index, ref sdaiType);
			return sdaiType;
		}
		
		/// <summary>
		/// Closes the model behind the handle. The handle should not be passed to other calls
		/// afterwards.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiCloseModel", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SdaiCloseModel(long model);

		/// <summary>
		/// Number of entities in the model's schema. Pair it with EngiGetEntityElement to walk them
		/// by index.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "engiGetEntityCount", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long EngiGetEntityCount(long model);

		/// <summary>
		/// Returns the entity handle stored at the given index in the model's schema.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "engiGetEntityElement", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long EngiGetEntityElement(long model, long index);

		/// <summary>
		/// Returns an aggregate handle for the instances of the given entity. Its size can be read
		/// with SdaiGetMemberCount.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiGetEntityExtent", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long SdaiGetEntityExtent(long model, long entity);

		/// <summary>
		/// Name-based extent lookup, with the usual string and byte[] overloads.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiGetEntityExtentBN", CharSet = CharSet.Unicode, SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long SdaiGetEntityExtentBN(long model, string entityName);
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiGetEntityExtentBN", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long SdaiGetEntityExtentBN(long model, byte[] entityName);

		/// <summary>
		/// Raw export that writes a pointer to the entity name in the requested form.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "engiGetEntityName", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void EngiGetEntityName(long entity, SdaiType valueType, out IntPtr entityName);
		/// <summary>
		/// Same pattern as EngiGetEntityArgumentName, but it takes the raw long handle instead of
		/// an Entity. It returns null when no pointer is written back.
		/// </summary>
		internal static string EngiGetEntityName(long entity)
		{
			IntPtr ptr = IntPtr.Zero;
			EngiGetEntityName(entity, SdaiType.Unicode, out ptr);
			return Marshal.PtrToStringUni(ptr);
		}

		[DllImport(IFCENGINEDDL, EntryPoint = "engiGetEntityNoArguments", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		private static extern long EngiGetEntityNoArguments(long entity);
		/// <summary>
		/// Casts the Entity to its long handle so callers don't handle raw numbers. The result is
		/// the entity's argument count, which bounds the indexes given to the argument name and
		/// type calls.
		/// </summary>
		internal static long EngiGetEntityNoArguments(Entity entity)
		{
			return EngiGetEntityNoArguments((long)entity);
		}

		/// <summary>
		/// Returns the handle of the entity's parent entity.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "engiGetEntityParent", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long EngiGetEntityParent(long entity);

		/// <summary>
		/// Reads one header item; itemIndex selects the item and itemSubIndex selects one value
		/// within it. The long result is a status that GetSPFFHeaders treats as success when it is
		/// zero.
		/// </summary>
		[DllImport(IFCENGINEDDL, SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		private static extern long GetSPFFHeaderItem(long model, long itemIndex, long itemSubIndex, SdaiType valueType, out IntPtr value);
		/// <summary>
		/// Single-value read: the status is discarded, and the Unicode pointer is copied into a
		/// managed string, or null if it stays zero.
		/// </summary>
		internal static string GetSPFFHeader(long model, long itemIndex, long itemSubIndex)
		{
			IntPtr ptr = IntPtr.Zero;
			GetSPFFHeaderItem(model, itemIndex, itemSubIndex, SdaiType.Unicode, out ptr);
			return Marshal.PtrToStringUni(ptr);
		}


		/// <summary>
		/// Collects every value of one header item by asking for sub-index 0, 1, 2 and so on. It
		/// stops at the first call that returns a non-zero status or a zero pointer. For example,
		/// if sub-indexes 0 and 1 succeed and 2 fails, the engine is called three times and a
		/// two-element array is returned. If the very first call fails, the result is an empty
		/// array, never null.
		/// </summary>
		internal static string[] GetSPFFHeaders(long model, long itemIndex)
		{
			List<string> strings = new System.Collections.Generic.List<string>();

			long i = 0;
			IntPtr ptr = IntPtr.Zero;
			long res = GetSPFFHeaderItem(model, itemIndex, i++, SdaiType.Unicode, out ptr);
			// The loop checks both the pointer and the status, so a failed call that still leaves
			// a pointer behind also ends it.
			while (ptr != IntPtr.Zero && res == 0)
			{
				strings.Add(Marshal.PtrToStringUni(ptr));
				res = GetSPFFHeaderItem(model, itemIndex, i++, SdaiType.Unicode, out ptr);
			}
			return strings.ToArray();
		}

		/// <summary>
		/// Sets all ten standard header fields in one call. This overload marshals them as wide
		/// strings, and the next one passes caller-encoded bytes.
		/// </summary>
		[DllImport(IFCENGINEDDL, CharSet = CharSet.Unicode, SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SetSPFFHeader(long model, string description, string implementationLevel, string name, string timeStamp, string author, string organization, string preprocessorVersion, string originatingSystem, string authorization, string fileSchema);
		[DllImport(IFCENGINEDDL, SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SetSPFFHeader(long model, byte[] description, byte[] implementationLevel, byte[] name, byte[] timeStamp, byte[] author, byte[] organization, byte[] preprocessorVersion, byte[] originatingSystem, byte[] authorization, byte[] fileSchema);

		/// <summary>
		/// Writes one header value at an item and sub-index, mirroring GetSPFFHeaderItem. valueType
		/// tells the engine how to read the string.
		/// </summary>
		[DllImport(IFCENGINEDDL, CharSet = CharSet.Unicode, SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long SetSPFFHeaderItem(long model, long itemIndex, long itemSubIndex, SdaiType valueType, string value);

		/// <summary>
		/// Byte-array form of SetSPFFHeaderItem, for values the caller has already encoded.
		/// </summary>
		[DllImport(IFCENGINEDDL, SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long SetSPFFHeaderItem(long model, long itemIndex, long itemSubIndex, SdaiType valueType, byte[] value);

		/// <summary>
		/// Returns the type code of the value held in an ADB (an attribute data block handle).
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiGetADBType", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long SdaiGetADBType(long ADB);

		/// <summary>
		/// Writes a pointer to the ADB's type path into path, in the form chosen by typeNameNumber.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiGetADBTypePathx", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SdaiGetADBTypePath(long ADB, SdaiType typeNameNumber, out IntPtr path);

		/// <summary>
		/// Three overloads of sdaiGetADBValue differ only in the out type. valueType must match the
		/// overload chosen so the engine writes a long, a double or a pointer as expected.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiGetADBValue", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SdaiGetADBValue(long ADB, SdaiType valueType, out long value);

		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiGetADBValue", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SdaiGetADBValue(long ADB, SdaiType valueType, out double  value);

		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiGetADBValue", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SdaiGetADBValue(long ADB, SdaiType valueType, out IntPtr value);

		/// <summary>
		/// Reads one aggregate element by index. As with the ADB reads, the out parameter's type
		/// must agree with valueType.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "engiGetAggrElement", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long EngiGetAggrElement(long aggregate, long elementIndex, SdaiType valueType, out long value);

		[DllImport(IFCENGINEDDL, EntryPoint = "engiGetAggrElement", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long EngiGetAggrElement(long aggregate, long elementIndex, SdaiType valueType, out double  value);
		[DllImport(IFCENGINEDDL, EntryPoint = "engiGetAggrElement", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long EngiGetAggrElement(long aggregate, long elementIndex, SdaiType valueType, out IntPtr value);

		/// <summary>
		/// Private raw export. The type is passed by ref, so the caller's seed value survives if
		/// nothing is written.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "engiGetAggrType", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		private static extern void EngiGetAggrType(long aggregate, ref SdaiType aggragateType);
		/// <summary>
		/// Seeds with SdaiType.Instance and returns the element type of the aggregate.
		/// SdaiGetAggrAttrBN uses this to pick a collection class.
		/// </summary>
		internal static SdaiType EngiGetAggrType(long aggregate)
		{
			SdaiType sdaiType = SdaiType.Instance;
			EngiGetAggrType(aggregate, ref sdaiType);
			return sdaiType;
		}
		/// <summary>
		/// Index-based attribute read into a long. The attribute argument is an attribute handle,
		/// such as one from SdaiGetAttrDefinition.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiGetAttr", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long SdaiGetAttr(long instance, long attribute, SdaiType valueType, out long value);

		/// <summary>
		/// Reads an integer attribute and returns it; the status result is discarded. The local
		/// starts at 0, which is the value returned if the engine writes nothing.
		/// </summary>
		internal static long SdaiGetIntAttr(long instance, long attribute)
		{
			long v = 0;
			SdaiGetAttr(instance, attribute, SdaiType.Integer, out v);
			return v;
		}

		/// <summary>
		/// Index-based attribute read into a double, for SdaiType.Real requests.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiGetAttr", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long SdaiGetAttr(long instance, long attribute, SdaiType valueType, out double value);

		/// <summary>
		/// Casts the Item to its handle and returns the real value; the status is discarded.
		/// </summary>
		internal static double SdaiGetRealAttr(Item instance, long attribute)
		{
			double v = 0;
			SdaiGetAttr((long)instance, attribute, SdaiType.Real, out v);
			return v;
		}

		/// <summary>
		/// Private pointer overload, used below for both string and instance reads.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiGetAttr", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		private static extern long SdaiGetAttr(long instance, long attribute, SdaiType valueType, out IntPtr value);
		/// <summary>
		/// Requests the attribute in Unicode form and copies it into a managed string. This gives
		/// null when the engine leaves the pointer at zero.
		/// </summary>
		internal static string SdaiGetStringAttr(Item instance, long attribute)
		{
			IntPtr ptr = IntPtr.Zero;
			SdaiGetAttr((long)instance, attribute, SdaiType.Unicode, out ptr);
			return Marshal.PtrToStringUni(ptr);
		}
        /// <summary>
        /// Requests the attribute as an instance and wraps the returned pointer in a new Item. The
        /// Item is tied to the same Model as the source instance.
        /// </summary>
        internal static Item SdaiGetInstanceAttr(Item instance, long attribute)
        {
            IntPtr ptr = IntPtr.Zero;
            SdaiGetAttr((long)instance, attribute, SdaiType.Instance, out ptr);
            Item item = new Item(instance.Model, ptr);
            return item;
        }

		/// <summary>
		/// By-name attribute reads. These three overloads marshal the name as LPWStr and write a
		/// long, a double or a pointer.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiGetAttrBN", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long SdaiGetAttrBN(long instance, [MarshalAs(UnmanagedType.LPWStr)] string attributeName, SdaiType valueType, out long value);
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiGetAttrBN", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long SdaiGetAttrBN(long instance, [MarshalAs(UnmanagedType.LPWStr)] string attributeName, SdaiType valueType, out double value);
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiGetAttrBN", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long SdaiGetAttrBN(long instance, [MarshalAs(UnmanagedType.LPWStr)] string attributeName, SdaiType valueType, out IntPtr value);

		/// <summary>
		/// Private byte-array-name versions of the same three reads.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiGetAttrBN", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		private static extern long SdaiGetAttrBN(long instance, [MarshalAs(UnmanagedType.LPArray)] byte[] attributeName, SdaiType valueType, out long value);
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiGetAttrBN", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		private static extern long SdaiGetAttrBN(long instance, [MarshalAs(UnmanagedType.LPArray)] byte[] attributeName, SdaiType valueType, out double value);
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiGetAttrBN", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		private static extern long SdaiGetAttrBN(long instance, [MarshalAs(UnmanagedType.LPArray)] byte[] attributeName, SdaiType valueType, out IntPtr value);
		/// <summary>
		/// By-name string read: the result is copied from the Unicode pointer, or null if none is
		/// written.
		/// </summary>
		internal static string SdaiGetStringAttrBN(Item instance, string attributeName)
		{
			IntPtr ptr = IntPtr.Zero;
			SdaiGetAttrBN((long)instance, attributeName, SdaiType.Unicode, out ptr);
			return Marshal.PtrToStringUni(ptr);
		}
		/// <summary>
		/// By-name integer read that starts at 0 and discards the status.
		/// </summary>
		internal static long SdaiGetIntAttrBN(Item instance, string attributeName)
		{
			long value = 0;
			SdaiGetAttrBN((long)instance, attributeName, SdaiType.Integer, out value);
			return value;
		}
		/// <summary>
		/// Reads the attribute as an integer and maps it to bool with value &gt; 0: 1 gives true,
		/// while 0 or any negative number gives false.
		/// </summary>
		internal static bool SdaiGetBoolAttrBN(Item instance, string attributeName)
		{
			long value = 0;
			SdaiGetAttrBN((long)instance, attributeName, SdaiType.Integer, out value);
			return value > 0;
		}
		/// <summary>
		/// Reads the attribute as an instance handle into a long and wraps it in an Item of the
		/// same model.
		/// </summary>
		internal static Item SdaiGetInstanceAttrBN(Item instance, string attributeName)
		{
			long value = 0;
			SdaiGetAttrBN((long)instance, attributeName, SdaiType.Instance, out value);
			return new Item(instance.Model, value);
		}
		/// <summary>
		/// Reads an aggregate attribute by name, asks the engine for its element type and picks a
		/// matching collection wrapper. For example, a list of reals reports SdaiType.Real and
		/// comes back as a RealCollection over the same aggregate handle.
		/// </summary>
		internal static System.Collections.IEnumerable SdaiGetAggrAttrBN(Item instance, string attributeName)
		{
			long value = 0;
			SdaiGetAttrBN((long)instance, attributeName, SdaiType.Aggr, out value);
			SdaiType sdaiType = EngiGetAggrType(value);
			switch (sdaiType)
			{
				// Plain instances and select-type members are both wrapped as ItemCollection.
				case SdaiType.Instance:
					return new ItemCollection(instance.Model, value);
				case SdaiType.SelectType:
					return new ItemCollection(instance.Model, value);
				case SdaiType.Boolean:
					return new BooleanCollection(instance.Model, value);
				case SdaiType.Integer:
					return new IntegerCollection(instance.Model, value);
				case SdaiType.Real:
					return new RealCollection(instance.Model, value);
				case SdaiType.Unicode:
					return new StringCollection(instance.Model, value);
				// Any other element type throws EngineException only when a debugger is attached.
				// Otherwise the method returns null, so callers must allow for a null result.
				default:
					if (Debugger.IsAttached)
						throw new EngineException(string.Format("unexpected collection type {0}", sdaiType));
					return null;
			}
		}
		/// <summary>
		/// Typed variant that skips the element-type check and always builds an IntegerCollection.
		/// The caller must know the attribute's element type.
		/// </summary>
		internal static IntegerCollection SdaiGetIntegerAggrAttrBN(Item instance, string attributeName)
		{
			long value = 0;
			SdaiGetAttrBN((long)instance, attributeName, SdaiType.Aggr, out value);
			return new IntegerCollection(instance.Model, value);
		}
		/// <summary>
		/// Always builds a RealCollection over the aggregate, without checking the element type.
		/// </summary>
		internal static RealCollection SdaiGetRealAggrAttrBN(Item instance, string attributeName)
		{
			long value = 0;
			SdaiGetAttrBN((long)instance, attributeName, SdaiType.Aggr, out value);
			return new RealCollection(instance.Model, value);
		}
		/// <summary>
		/// Always builds a StringCollection over the aggregate, without checking the element type.
		/// </summary>
		internal static StringCollection SdaiGetStringAggrAttrBN(Item instance, string attributeName)
		{
			long value = 0;
			SdaiGetAttrBN((long)instance, attributeName, SdaiType.Aggr, out value);
			return new StringCollection(instance.Model, value);
		}
		/// <summary>
		/// Always builds an ItemCollection over the aggregate, without checking the element type.
		/// </summary>
		internal static ItemCollection SdaiGetInstanceAggrAttrBN(Item instance, string attributeName)
		{
			long value = 0;
			SdaiGetAttrBN((long)instance, attributeName, SdaiType.Aggr, out value);
			return new ItemCollection(instance.Model, value);
		}
		/// <summary>
		/// By-name real read that starts at 0 and discards the status.
		/// </summary>
		internal static double SdaiGetRealAttrBN(Item instance, string attributeName)
		{
			double v = 0;
			SdaiGetAttrBN((long)instance, attributeName, SdaiType.Real, out v);
			return v;
		}
		
		/// <summary>
		/// Returns the attribute handle for a name on an entity. That handle is the attribute
		/// argument for the index-based SdaiGetAttr and SdaiPutAttr calls.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiGetAttrDefinition", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long SdaiGetAttrDefinition(long entity, [MarshalAs(UnmanagedType.LPWStr)] string attributeName);
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiGetAttrDefinition", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		private static extern long SdaiGetAttrDefinition(long entity, [MarshalAs(UnmanagedType.LPArray)] byte[] attributeName);

		/// <summary>
		/// Private raw export returning the entity handle of an instance.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiGetInstanceType", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		private static extern long SdaiGetInstanceType(long instance);
		/// <summary>
		/// Casts the Item to its handle and returns the instance's entity handle.
		/// </summary>
		internal static long SdaiGetInstanceType(Model model, Item item)
		{
			return SdaiGetInstanceType((long)item);
		}

		/// <summary>
		/// Returns the number of members in an aggregate, such as an entity extent.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiGetMemberCount", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long SdaiGetMemberCount(long aggregate);

		/// <summary>
		/// Tests whether an instance is of the given entity or one derived from it. The result
		/// comes back as a long.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiIsKindOf", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long SdaiIsKindOf(long instance, long entity);
		[DllImport(IFCENGINEDDL, EntryPoint = "setStringUnicode", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		private static extern long SetStringUnicode(long unicode);
		/// <summary>
		/// Converts the flag to 1 or 0 because the native export takes a long.
		/// </summary>
		internal static void SetStringUnicode(bool unicode)
		{
			SetStringUnicode(unicode ? 1 : 0);
		}

		/// <summary>
		/// Public export setting the double precision used when the model is written out. clean is
		/// passed as a single byte.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "setPrecisionDoubleExport", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		public static extern void SetPrecisionDoubleExport(long model, long precisionCap, long precisionRound, byte clean);

		/// <summary>
		/// Returns the buffer sizes for one instance through three out parameters. The two update
		/// calls below then fill caller-supplied arrays for the same instance.
		/// </summary>
		[DllImport(IFCENGINEDDL, SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long CalculateInstance(long owlInstance, out long vertexBufferSize, out long indexBufferSize, out long transformationBufferSize);

		/// <summary>
		/// The engine writes vertex data into the float array, so it must be allocated large enough
		/// beforehand.
		/// </summary>
		[DllImport(IFCENGINEDDL, SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long UpdateInstanceVertexBuffer(long owlInstance, float[] vertexBuffer);

		/// <summary>
		/// The engine writes index data into the int array, which must also be allocated before the
		/// call.
		/// </summary>
		[DllImport(IFCENGINEDDL, SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long UpdateInstanceIndexBuffer(long owlInstance, int[] indexBuffer);

		/// <summary>
		/// Passes a caller-supplied array of doubles as the model's vertex buffer transformation.
		/// </summary>
		[DllImport(IFCENGINEDDL, SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SetVertexBufferTransformation(long model, double[] matrix);

		[DllImport(IFCENGINEDDL, SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		private static extern void GetVertexBufferTransformation(long model, IntPtr matrix);
		/// <summary>
		/// Allocates twelve doubles and pins them so the garbage collector cannot move the array
		/// while native code writes into it. The handle is freed right after the call, and the
		/// filled array is returned.
		/// </summary>
		internal static double[] GetVertexBufferTransformation(Model model)
		{
			double[] matrix = new double[12];
			GCHandle matrixHandle = GCHandle.Alloc(matrix, GCHandleType.Pinned);
			GetVertexBufferTransformation(model.Handle, matrixHandle.AddrOfPinnedObject());
			matrixHandle.Free();
			return matrix;
		}

		/// <summary>
		/// Private raw export: the vertex and index counts come back through the two ref
		/// parameters.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "initializeModellingInstance", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		private static extern long InitializeModellingInstance(long model, ref long noVertices, ref long noIndices, double scale, long instance);
		/// <summary>
		/// Casts model and item to handles. The returned status is dropped, so callers rely only on
		/// the ref counts.
		/// </summary>
		internal static void InitializeModellingInstance(Model model, ref long noVertices, ref long noIndices, double scale, Item item)
		{
			InitializeModellingInstance((long)model, ref noVertices, ref noIndices, scale, (long)item);
		}
		
		/// <summary>
		/// Two finalize overloads take float or double vertex arrays. The engine fills the given
		/// vertex and index arrays.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "finalizeModelling", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long FinalizeModeling(long model, float[] vertices, int[] indices, long FVF);
		[DllImport(IFCENGINEDDL, EntryPoint = "finalizeModelling", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		private static extern long FinalizeModeling(long model, double[] vertices, int[] indices, long FVF);
		/// <summary>
		/// Passes 0 for the FVF argument, so callers cannot choose another value through this
		/// wrapper.
		/// </summary>
		internal static void FinalizeModeling(Model model, float[] vertices, int[] indices)
		{
			FinalizeModeling((long)model, vertices, indices, 0);
		}
		/// <summary>
		/// Double-precision counterpart, also passing 0 for FVF.
		/// </summary>
		internal static void FinalizeModeling(Model model, double[] vertices, int[] indices)
		{
			FinalizeModeling((long)model, vertices, indices, 0);
		}
		
		/// <summary>
		/// Reports, through three ref parameters, where an instance's data starts in the finalized
		/// buffers and how many primitives it has.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "getInstanceInModelling", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		private static extern long GetInstanceInModelling(long model, long instance, long mode, ref long startVertex, ref long startIndex, ref long primitiveCount);
		/// <summary>
		/// Casts model and instance to handles and discards the status.
		/// </summary>
		internal static void GetInstanceInModelling(Model model, Item instance, long mode, ref long startVertex, ref long startIndex, ref long primitiveCount)
		{
			GetInstanceInModelling((long)model, (long)instance, mode, ref startVertex, ref startIndex, ref primitiveCount);
		}

		/// <summary>
		/// Sets a model-wide x, y, z offset for generated vertices.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "setVertexOffset", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		private static extern void SetVertexOffset(long model, double x, double y, double z);
		/// <summary>
		/// Casts the Model to its handle and passes the three offsets unchanged.
		/// </summary>
		internal static void SetVertexOffset(Model model, double x, double y, double z)
		{
			SetVertexOffset((long)model, x, y, z);
		}

		/// <summary>
		/// Takes a setting and a mask together and passes both to the engine unchanged.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "setFilter", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		private static extern void SetFilter(long model, long setting, long mask);
		/// <summary>
		/// Casts the Model to its handle for the filter call.
		/// </summary>
		internal static void SetFilter(Model model, long setting, long mask)
		{
			SetFilter((long)model, setting, mask);
		}

		/// <summary>
		/// Same setting-and-mask shape as SetFilter, for the model's output format.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "setFormat", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		private static extern void SetFormat(long model, long setting, long mask);
		/// <summary>
		/// Casts the Model to its handle for the format call.
		/// </summary>
		internal static void SetFormat(Model model, long setting, long mask)
		{
			SetFormat((long)model, setting, mask);
		}
		/// <summary>
		/// Returns the number of conceptual faces generated for an instance.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "getConceptualFaceCnt", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		private static extern long GetConceptualFaceCnt(long instance);
		/// <summary>
		/// Casts the Item to its handle for the face count.
		/// </summary>
		internal static long GetConceptualFaceCnt(Item item)
		{
			return GetConceptualFaceCnt((long)item);
		}
		/// <summary>
		/// For the conceptual face at index, the engine writes a start index and an index count for
		/// each of five primitive groups: triangles, lines, points, face polygons and conceptual
		/// face polygons.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "getConceptualFaceEx", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		private static extern long GetConceptualFaceEx(
			long instance,
			long index,
			ref long startIndexTriangles,
			ref long noIndicesTriangles,
			ref long startIndexLines,
			ref long noIndicesLines,
			ref long startIndexPoints,
			ref long noIndicesPoints,
			ref long startIndexFacesPolygons,
			ref long noIndicesFacesPolygons,
			ref long startIndexConceptualFacePolygons,
			ref long noIndicesConceptualFacePolygons);
		/// <summary>
		/// Casts the Item and forwards all ten ref outputs, discarding the status.
		/// </summary>
		internal static void GetConceptualFaceEx(
			Item item,
			long index,
			ref long startIndexTriangles,
			ref long noIndicesTriangles,
			ref long startIndexLines, 
			ref long noIndicesLines,
			ref long startIndexPoints, 
			ref long noIndicesPoints,
			ref long startIndexFacesPolygons, 
			ref long noIndicesFacesPolygons, 
			ref long startIndexConceptualFacePolygons, 
			ref long noIndicesConceptualFacePolygons)
		{
			GetConceptualFaceEx(
				(long)item,
				index,
				ref startIndexTriangles,
				ref noIndicesTriangles,
				ref startIndexLines,
				ref noIndicesLines,
				ref startIndexPoints,
				ref noIndicesPoints,
				ref startIndexFacesPolygons,
				ref noIndicesFacesPolygons,
				ref startIndexConceptualFacePolygons,
				ref noIndicesConceptualFacePolygons);
		}

		/// <summary>
		/// Sets the maximum segment length the engine uses when splitting curves for a model.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "setMaximumSegmentationLength", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SetMaximumSegmentationLength(long model, double length);

		/// <summary>
		/// Sets segment counts for circles and for small circles.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "circleSegments", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void CircleSegments(long circles, long smallCircles);

		/// <summary>
		/// No EntryPoint is given, so this binds to a native export named exactly setSegmentation.
		/// It sets a part count and a length for the model.
		/// </summary>
		[DllImport(IFCENGINEDDL, SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void setSegmentation(long model, long segmentationParts, double length);

		/// <summary>
		/// Asks the engine to release memory it holds for a model; mode selects how much.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "cleanMemory", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void CleanMemory(long model, long mode);

		/// <summary>
		/// Sets the model's default ambient, diffuse, emissive and specular colours as unsigned
		/// 32-bit values.
		/// </summary>
		[DllImport(IFCENGINEDDL, SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		private static extern void SetDefaultColor(long model, uint ambient, uint diffuse, uint emissive, uint specular);
		/// <summary>
		/// Casts the Model to its handle and passes the four colours unchanged.
		/// </summary>
		internal static void SetDefaultColor(Model model, uint ambient, uint diffuse, uint emissive, uint specular)
		{
			SetDefaultColor((long)model, ambient, diffuse, emissive, specular);
		}
		/// <summary>
		/// Returns the step-file line number of an instance. InternalGetInstanceFromP21Line below
		/// maps a line number back to an instance.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "internalGetP21Line", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long InternalGetP21Line(long instance);
		
		/// <summary>
		/// Takes raw pointers for the instance and transformation matrix. It writes two VectorD3
		/// structs, whose layout must match what the engine writes.
		/// </summary>
		[DllImport(IFCENGINEDDL, SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void GetBoundingBox(System.IntPtr owlInstance, System.IntPtr transformationMatrix,
			out VectorD3 startVector, out VectorD3 endVector);
		
		/// <summary>
		/// Inverse of InternalGetP21Line: finds the instance stored on a given step-file line of a
		/// model.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "internalGetInstanceFromP21Line", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long InternalGetInstanceFromP21Line(long model, long P21Line);

		/// <summary>
		/// Opens a model from a wide-string file name through an export separate from the sdai open
		/// calls.
		/// </summary>
		[DllImport(IFCENGINEDDL, SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long OpenModel([MarshalAs(UnmanagedType.LPWStr)] string fileName);

		/// <summary>
		/// Each Get*ByIterator call takes a model or instance handle plus a handle of the same kind
		/// and returns another handle of that kind.
		/// </summary>
		[DllImport(IFCENGINEDDL, SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long GetClassesByIterator(long model, long owlClass);

		/// <summary>
		/// Writes a pointer to the class name into name; the caller is responsible for reading it.
		/// </summary>
		[DllImport(IFCENGINEDDL, SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void GetNameOfClass(long owlClass, out IntPtr name);

		[DllImport(IFCENGINEDDL, SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long GetPropertiesByIterator(long model, long rdfProperty);

		/// <summary>
		/// Writes a pointer to the property name into name, as GetNameOfClass does for classes.
		/// </summary>
		[DllImport(IFCENGINEDDL, SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void GetNameOfProperty(long rdfProperty, out IntPtr name);

		[DllImport(IFCENGINEDDL, SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long GetInstancesByIterator(long model, long owlInstance);

		/// <summary>
		/// Writes a pointer to the instance name into name, as GetNameOfClass does for classes.
		/// </summary>
		[DllImport(IFCENGINEDDL, SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void GetNameOfInstance(long owlInstance, out IntPtr name);

		/// <summary>
		/// Returns the class handle of an OWL instance.
		/// </summary>
		[DllImport(IFCENGINEDDL, SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long GetInstanceClass(long owlInstance);

		/// <summary>
		/// Iterator call returning a property handle for an OWL instance, given a property handle.
		/// </summary>
		[DllImport(IFCENGINEDDL, SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long GetInstancePropertyByIterator(long owlInstance, long rdfProperty);

		/// <summary>
		/// Writes a value pointer and a cardinality for an object-type property; card is passed by
		/// ref.
		/// </summary>
		[DllImport(IFCENGINEDDL, SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long GetObjectTypeProperty(long owlInstance, long rdfProperty, out IntPtr value, ref long card);

		/// <summary>
		/// GetDataTypeProperty and GetDatatypeProperty bind to two differently cased exports. This
		/// one passes card by ref; the next one returns it through out.
		/// </summary>
		[DllImport(IFCENGINEDDL, SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long GetDataTypeProperty(long owlInstance, long rdfProperty, out IntPtr value, ref long card);

		[DllImport(IFCENGINEDDL, SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long GetDatatypeProperty(long owlInstance, long rdfProperty, out IntPtr values, out long card);
		
		/// <summary>
		/// The engine writes the OWL model handle for a model into the ref parameter.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "owlGetModel", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void OwlGetModel(long model, ref long owlModel);

		/// <summary>
		/// Returns the type code of an RDF property.
		/// </summary>
		[DllImport(IFCENGINEDDL, SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long GetPropertyType(long rdfProperty);

		/// <summary>
		/// Writes a pointer to the OWL instance for a model instance.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "owlGetInstance", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void OwlGetInstance(long model, long instance, out IntPtr owlInstance);

		/// <summary>
		/// Writes a pointer to the property's values and returns their count through card.
		/// </summary>
		[DllImport(IFCENGINEDDL, SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long GetObjectProperty(long owlInstance, long rdfProperty, out IntPtr values, out long card);
		
		/// <summary>
		/// Same signature as OwlGetInstance, but bound to the owlBuildInstance export.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "owlBuildInstance", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void OwlBuildInstance(long model, long instance, out IntPtr owlInstance);


		




		/// <summary>
		/// Sets the type path on an ADB. The handle is an IntPtr here, matching what SdaiCreateADB
		/// returns.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiPutADBTypePath", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SdaiPutADBTypePath(IntPtr ADB, long pathCount, [MarshalAs(UnmanagedType.LPWStr)] string path);
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiPutADBTypePath", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SdaiPutADBTypePath(IntPtr ADB, long pathCount, [MarshalAs(UnmanagedType.LPArray)] byte[] path);

		/// <summary>
		/// Four overloads create an ADB from a long or double passed by ref, or from a wide string
		/// or raw bytes. The returned IntPtr is what SdaiPutADBTypePath takes.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiCreateADB", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern IntPtr SdaiCreateADB(SdaiType valueType, ref long value);
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiCreateADB", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern IntPtr SdaiCreateADB(SdaiType valueType, ref double value);
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiCreateADB", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern IntPtr SdaiCreateADB(SdaiType valueType, [MarshalAs(UnmanagedType.LPWStr)] string value);
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiCreateADB", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern IntPtr SdaiCreateADB(SdaiType valueType, [MarshalAs(UnmanagedType.LPArray)] byte[] value);

		/// <summary>
		/// Creates an aggregate for an attribute handle; the result is an IntPtr, while the by-name
		/// form below returns a long.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiCreateAggr", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern IntPtr SdaiCreateAggr(long instance, long attribute);
		/// <summary>
		/// Creates an aggregate for a named attribute of an instance and returns its handle as a
		/// long, the form SdaiAppend takes.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiCreateAggrBN", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long SdaiCreateAggrBN(long instance, [MarshalAs(UnmanagedType.LPWStr)] string attributeName);
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiCreateAggrBN", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long SdaiCreateAggrBN(long instance, [MarshalAs(UnmanagedType.LPArray)] byte[] attributeName);

		/// <summary>
		/// Private raw export with the value type as a long and the value passed by reference.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiPutAttr", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		private static extern void SdaiPutAttr(long instance, long attribute, long valueType, ref long value);
		/// <summary>
		/// Turns the boxed valueType into its number with Convert.ToInt64 before calling the
		/// engine. For example, an enum member whose underlying value is 10 is passed as 10, and a
		/// value that cannot be converted throws.
		/// </summary>
		internal static void SdaiPutAttr(long instance, long attribute, ValueType valueType, ref long value)
		{
			SdaiPutAttr(instance, attribute, Convert.ToInt64(valueType), ref value);
		}
		/// <summary>
		/// The remaining index-based put overloads take valueType as a long directly and pass a
		/// double by ref, a wide string or raw bytes.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiPutAttr", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SdaiPutAttr(long instance, long attribute, long valueType, ref double value);
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiPutAttr", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SdaiPutAttr(long instance, long attribute, long valueType, [MarshalAs(UnmanagedType.LPWStr)] string value);
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiPutAttr", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SdaiPutAttr(long instance, long attribute, long valueType, [MarshalAs(UnmanagedType.LPArray)] byte[] value);

		/// <summary>
		/// Creates an instance of an entity handle in a model; the overloads below take the entity
		/// by name instead.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiCreateInstance", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long SdaiCreateInstance(long model, long entity);
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiCreateInstanceBN", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long SdaiCreateInstanceBN(long model, [MarshalAs(UnmanagedType.LPWStr)] string entityName);
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiCreateInstanceBN", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern long SdaiCreateInstanceBN(long model, [MarshalAs(UnmanagedType.LPArray)] byte[] entityName);
		
		/// <summary>
		/// Deletes the instance behind the handle from its model.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiDeleteInstance", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SdaiDeleteInstance(long instance);


		/// <summary>
		/// By-name writes with a wide-string attribute name. In this group a long is passed by
		/// value, while the byte[]-name group below passes a long by ref, so the engine receives
		/// different things in the two cases.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiPutAttrBN", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SdaiPutAttrBN(long instance, [MarshalAs(UnmanagedType.LPWStr)] string attributeName, SdaiType valueType, long value);
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiPutAttrBN", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SdaiPutAttrBN(long instance, [MarshalAs(UnmanagedType.LPWStr)] string attributeName, SdaiType valueType, IntPtr  value);
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiPutAttrBN", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SdaiPutAttrBN(long instance, [MarshalAs(UnmanagedType.LPWStr)] string attributeName, SdaiType valueType, ref double value);
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiPutAttrBN", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SdaiPutAttrBN(long instance, [MarshalAs(UnmanagedType.LPWStr)] string attributeName, SdaiType valueType, [MarshalAs(UnmanagedType.LPWStr)] string value);
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiPutAttrBN", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SdaiPutAttrBN(long instance, [MarshalAs(UnmanagedType.LPWStr)] string attributeName, SdaiType valueType, [MarshalAs(UnmanagedType.LPArray)] byte[] value);

		/// <summary>
		/// Byte-array-name counterparts of the by-name writes, for callers who have already encoded
		/// the attribute name.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiPutAttrBN", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SdaiPutAttrBN(long instance, [MarshalAs(UnmanagedType.LPArray)] byte[] attributeName, SdaiType valueType, ref long  value);
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiPutAttrBN", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SdaiPutAttrBN(long instance, [MarshalAs(UnmanagedType.LPArray)] byte[] attributeName, SdaiType valueType, ref double value);
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiPutAttrBN", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SdaiPutAttrBN(long instance, [MarshalAs(UnmanagedType.LPArray)] byte[] attributeName, SdaiType valueType, [MarshalAs(UnmanagedType.LPWStr)] string value);
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiPutAttrBN", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SdaiPutAttrBN(long instance, [MarshalAs(UnmanagedType.LPArray)] byte[] attributeName, SdaiType valueType, [MarshalAs(UnmanagedType.LPArray)] byte[] value);

		/// <summary>
		/// Attaches a comment to an instance, with string and byte[] overloads.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "engiSetComment", CharSet = CharSet.Unicode, SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void EngiSetComment(long instance, string comment);
		[DllImport(IFCENGINEDDL, EntryPoint = "engiSetComment", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void EngiSetComment(long instance, byte[] comment);

		/// <summary>
		/// Appends one value to an aggregate. A long is passed by value, while a double is passed
		/// by ref.
		/// </summary>
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiAppend", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SdaiAppend(long list, SdaiType valueType, long value);
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiAppend", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SdaiAppend(long list, SdaiType valueType, ref double value);
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiAppend", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SdaiAppend(long list, SdaiType valueType, [MarshalAs(UnmanagedType.LPWStr)] string value);
		[DllImport(IFCENGINEDDL, EntryPoint = "sdaiAppend", SetLastError = false, ThrowOnUnmappableChar = false, BestFitMapping = false)]
		internal static extern void SdaiAppend(long list, SdaiType valueType, [MarshalAs(UnmanagedType.LPArray)] byte[] value);

	}
	#pragma warning restore 1591
}
