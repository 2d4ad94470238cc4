namespace WinGAEB.LVView
{
   using System;
   using System.Collections.Generic;

   using WinGAEB;

   /// <summary>Manager for LVItemBuilders</summary>
   public static class LVItemBuilderManager
   {
      #region const
      /// <summary>Name for UI LVItemBuilder</summary>
      public const string LVItemBuilderUIName = "UIItemBuilder";

      /// <summary>Name for Print LVItemBuilder</summary>
      public const string LVItemBuilderPrintName = "PrintItemBuilder";
      #endregion const

      /// <summary>Cached ItemBuilders</summary>
      private static Dictionary<string, LVItemBuilder> _cachedItemBuilder = new Dictionary<string, LVItemBuilder>();

      /// <summary>Current ItemBuilder</summary>
      private static LVItemBuilder _currentItemBuilder = null;

      /// <summary>
      /// Creates and caches a new ItemBuilder
      /// </summary>
      /// <param name="name">The name of the builder</param>
      /// <param name="viewer">The viewer of the LV</param>
      public static void CreateItemBuilder(string name, LVViewer viewer)
      {
         LVItemBuilder itemBuilder = new LVItemBuilder(viewer);
         itemBuilder.Name = name;

         // Dictionary.Add throws on a duplicate name, so each builder name can be created only
         // once for the life of the process.
         _cachedItemBuilder.Add(name, itemBuilder);

         // The first builder created becomes current. Later ones become current only through
         // SetCurrentItemBuilder.
         if(CurrentItemBuilder == null)
         {
            _currentItemBuilder = _cachedItemBuilder[name];
         }
      }

      /// <summary>
      /// Gets the current ItemBuilder
      /// </summary>
      public static LVItemBuilder CurrentItemBuilder
      {
         get { return _currentItemBuilder; }
      }

      /// <summary>
      /// Sets an already generated ItemBuilder to be current
      /// </summary>
      /// <param name="name">The ItemBuilder name to lookup</param>
      public static void SetCurrentItemBuilder(string name)
      {
         if(!_cachedItemBuilder.ContainsKey(name))
         {
            throw new ArgumentOutOfRangeException("name: " + name);
         }

         _currentItemBuilder = _cachedItemBuilder[name];

         WinGAEBGlobals.Instance.FileLog.LogInfo("ItemBuilder", string.Format("Current item builder changed: {0}, Width={1}", name, _currentItemBuilder.MaxWidth.ToString()));
      }

      /// <summary>
      /// Gets an ItemBuilder by its name
      /// </summary>
      /// <param name="name">The name of the builder</param>
      /// <returns>The ItemBuilder or null</returns>
      public static LVItemBuilder GetItemBuilder(string name)
      {
         // An unknown name throws KeyNotFoundException rather than returning null.
         return _cachedItemBuilder[name];
      }
   }
}
