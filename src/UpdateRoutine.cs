/*
 * Defines update routines, which are DbmsCommand subclasses that run their own code through an
 * UpgradeWrapper, together with their discovery. Classes marked with UpdateRoutineAttribute are
 * found by scanning all loaded, non-dynamic assemblies once. Each one is recorded with its
 * execution time point and instantiated on demand through CreateInstance. The controller-based
 * Execute overload throws, so routines must be run through the wrapper overload.
 */
using System;
using Zalvalin.Basics;
using System.Collections.Generic;
using System.Reflection;

namespace Zalvalin.Dbms
{
    /// <summary>
    /// Basisklasse für alle Update-Routines
    /// </summary>
    public abstract class UpdateRoutine : DbmsCommand
    {


        public override DbObjectType ObjectType
        {
            get { return DbObjectType.UpdateRoutine; }
        }

        /// <summary>
        /// Die Abstrakte Funktion zum Ausführen von Code in der UpdateRoutine
        /// </summary>
        /// <remarks>
        /// Liefert die Anzahl der geänderten Datensätze
        /// </remarks>
        public abstract int Execute(UpgradeWrapper wrapper);

        /// <summary>
        /// Darf nicht aufgerufen werden, löst immer eine Ausnahme aus
        /// </summary>
        /// <param name="controller"></param>
        /// <returns></returns>
        public override int Execute(RdbmsController controller)
        {
            throw new Exception("Methode darf so nicht aufgerufen werden");
        }


    }


    /// <summary>
    /// Repraesentiert eine Update-Routine mit ihrem Zeitpunkt der Ausfuehrung
    /// </summary>
    public class UpdateRoutineEntry
    {
        public Type RoutineType;
        
        /// <summary>
        /// Defaults to after the DBMS update. CollectUpdateRoutines overwrites it with the value
        /// from the attribute.
        /// </summary>
        public ExecutionTimePoint TimePoint = ExecutionTimePoint.AfterDbmsUpdate;

        public UpdateRoutine CreateInstance()
        {
            // RoutineType needs a public parameterless constructor and must derive from
            // UpdateRoutine. Otherwise the activation or the cast throws.
            return (UpdateRoutine)Activator.CreateInstance(RoutineType);
        }
    }


    /// <summary>
    /// Liste von Updateroutinen
    /// </summary>
    public class UpdateRoutineList : List<UpdateRoutineEntry>
    {

        private static UpdateRoutineList _Instanz = null;
	
        /// <summary>
        /// Collected on first access and then cached for the rest of the process. Assemblies loaded
        /// after that first access are not scanned.
        /// </summary>
        public static UpdateRoutineList Instanz
        {
            get 
            {
                if (_Instanz == null)
                {
                    _Instanz = UpdateRoutineList.CollectUpdateRoutines();
                }
                return UpdateRoutineList._Instanz;
            }
        }
	
        private static UpdateRoutineList CollectUpdateRoutines()
        {
            UpdateRoutineList list = new UpdateRoutineList();

            // Alle geladenen Assemblies durchsuchen
            Assembly[] loaded = System.AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly asm in loaded)
            {
                // Dynamisch erzeugte Assemblies ausschließen
                if (asm.IsDynamic )
                    continue;

                try
                {
                    // GetTypes can throw, for example when a type of the assembly cannot be
                    // loaded. The catch writes the error to the console and skips the whole
                    // assembly, so none of its routines are listed.
                    Type[] types = asm.GetTypes();
                    foreach (Type type in types)
                    {
                        Attribute[] attributes = Attribute.GetCustomAttributes(type);
                        foreach (Attribute attrib in attributes)
                        {
                            // GetCustomAttributes searches inherited attributes by default, so a
                            // subclass of a marked class is listed as well. The scan does not
                            // check that the type derives from UpdateRoutine; only the cast in
                            // CreateInstance does.
                            if (attrib is UpdateRoutineAttribute)
                            {
                                UpdateRoutineAttribute r = (UpdateRoutineAttribute)attrib;
                                UpdateRoutineEntry entry = new UpdateRoutineEntry();
                                entry.TimePoint = r.TimePoint;
                                entry.RoutineType = type;
                                list.Add(entry);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    
                    System.Console.WriteLine(ex.ToString());
                }
            }
            
            return list;
        }
    }



    public class UpdateRoutineAttribute : Attribute
    {
        public ExecutionTimePoint TimePoint = ExecutionTimePoint.AfterDbmsUpdate;
	
         /// <summary>
         /// With no argument, as in [UpdateRoutine], the routine runs after the DBMS update.
         /// [UpdateRoutine(ExecutionTimePoint.BeforeDbmsUpdate)] moves it before the update.
         /// </summary>
         public UpdateRoutineAttribute(ExecutionTimePoint timepoint = ExecutionTimePoint.AfterDbmsUpdate) : base()
        {
            this.TimePoint = timepoint;
        }
   }

}
