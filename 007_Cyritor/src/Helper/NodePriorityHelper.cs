using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using Cyritor.IFC;

namespace Cyritor.Helper;

/// <summary>
/// Stellt die Logik zur Ermittlung der Priorisierung von Baugruppen dar.
/// </summary>
public static class NodePriorityHelper
{
   private static readonly IEnumerable<Type> HIGH_PRIORITY_TYPES = new List<Type>
   {
      typeof(IfcDoor),
      typeof(IfcRoof),
      typeof(IfcWall),
      typeof(IfcWindow),
      typeof(IfcSlab)
   };

   private static readonly IEnumerable<Type> HIDDEN_ELEMENTS_TYPES = new List<Type>
   {
      typeof(IfcSpace),
      typeof(IfcOpeningElement)
   };

   private static readonly IEnumerable<Type> NORMAL_PRIORITY_TYPES = new List<Type>
   {
      typeof(IfcStair),
      typeof(IfcCovering),
      typeof(IfcColumn),
      typeof(IfcBeam)
   };

   private static readonly IEnumerable<Type> LOW_PRIORITY_TYPES = new List<Type>
   {
      typeof(IfcReinforcingElement)
   };

   /// <summary>
   /// Keyed by the exact runtime type, so each subclass is classified once and then served from
   /// here.
   /// </summary>
   private static readonly ConcurrentDictionary<Type, int> s_priorityDictionary = new();

   /// <summary>
   /// Ermittelt die Priorität bzw. Rendering Reihenfolge eines IFC Elementes.
   /// </summary>
   /// <param name="nodeIfcType">Der Typ des IFC Elementes. Bspw. `IfcRoof` oder `IfcWindow`</param>
   /// <returns>
   /// Eine Zahl niedrigen Wert bestimmt die höhere Priorisierung (bzw. früheres Rendering). 
   /// Kleine Wert führen dazu, dass dieses Element vor den Nachbarelementen mit großeren Wert dargestellt wird.
   /// 
   /// Standardwert `20` ist eine mittelere Wert.
   /// </returns>
   public static int Priority(this Type nodeIfcType)
   {
      // A null key would make the dictionary throw, so null is answered with the middle value and
      // never cached.
      if (nodeIfcType == null) return 20;

      //Prüfe zuerst den IFC-Typen, ob dieser sich bereits im Dictionary befindet
      if (s_priorityDictionary.TryGetValue(nodeIfcType, out var priority))
      {
         return priority;
      }

      // Checks run from high to hidden, so a type that derives from entries in more than one list
      // gets the first match. IsAssignableFrom also matches subclasses of the listed types.
      if (HIGH_PRIORITY_TYPES.Any(type => type.IsAssignableFrom(nodeIfcType)))
      {
         // When two threads race, both compute the same value, so a failed TryAdd loses nothing.
         s_priorityDictionary.TryAdd(nodeIfcType, 0);
         return 0;
      }

      if (NORMAL_PRIORITY_TYPES.Any(type => type.IsAssignableFrom(nodeIfcType)))
      {
         s_priorityDictionary.TryAdd(nodeIfcType, 10);
         return 10;
      }

      if (LOW_PRIORITY_TYPES.Any(type => type.IsAssignableFrom(nodeIfcType)))
      {
         s_priorityDictionary.TryAdd(nodeIfcType, 90);
         return 90;
      }

      if (HIDDEN_ELEMENTS_TYPES.Any(type => type.IsAssignableFrom(nodeIfcType)))
      {
         s_priorityDictionary.TryAdd(nodeIfcType, 100);
         return 100;
      }

      //wir legen alle anderen ifc-typen in einen Mittelfeld
      s_priorityDictionary.TryAdd(nodeIfcType, 20);
      // The value 20 sits between normal (10) and low (90), so unlisted types draw after stairs
      // and beams but before reinforcement.
      return 20;
   }
}
