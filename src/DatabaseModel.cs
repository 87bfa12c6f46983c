/*
 * Holds a database schema in memory (tables, procedures, views, dependencies) that can be saved
 * and loaded with XmlSerializer. ExportRdbms first writes an XSD generated from this type next to
 * the XML file, then serializes the model into memory and patches the schema-location attribute
 * name before writing. ImportRdbms reads from a file path, or from an embedded resource found by a
 * regular expression: it searches the assemblies on the current call stack first, then every
 * loaded non-dynamic assembly. The lookup methods scan their lists in order and return the first
 * hit. Dispose empties the lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using System.Diagnostics;

using Zalvalin.Basics;

namespace Zalvalin.Dbms {
    /**
     * \ingroup DbmsLibrary
     * \brief Die Datenbank beschrieben:
     * Tabellen, Prozeduren, Funktionen und Views.
     */
    [Serializable]
    public class DatabaseModel : BasicSchemaContent, IDisposable {

        /// <summary>
        /// Serialized under an underscore name; ExportRdbms turns the first "xsi_" in the output
        /// into "xsi:" so the file carries a real xsi:schemaLocation attribute.
        /// </summary>
        [XmlAttribute(AttributeName = "xsi_schemaLocation")]
        public string xsiSchemaLocation = "http://www.w3.org/2001/XMLSchema dbschema.xsd";

        /// <summary>
        /// Creates non-null lists so lookups and Dispose work on a fresh model.
        /// </summary>
        public DatabaseModel() {
            Name = "dbo";
            Tables = new List<Table>();
            Procedures = new ProcedureList();
            Views = new List<View>();
            Dependencies = new DependencyList();
        }

        public List<Table>      Tables { get; set; }
        public ProcedureList    Procedures { get; set; }
        public List<View>       Views { get; set; }

        /// <summary>
        /// Not serialized, so an imported model keeps the empty list from the constructor.
        /// </summary>
        [XmlIgnore]
        public DependencyList   Dependencies { get; set; }
        /**
         * Rückgabe: DataBase
         */
        [XmlIgnore]
        public override DbObjectType ObjectType {
            get {
                return DbObjectType.DataModel;
            }
        }
        /**
         * Datenbank-Schema-Daten in XML-Datei ausgeben.
         * XML-Datei schreiben bzw. neue erstellen.
         */
        public bool ExportRdbms(string xmlFile) {
            // Builds an XML schema by reflecting on the runtime type, so a derived model exports
            // its own members.
            XmlReflectionImporter typeImporter = new XmlReflectionImporter();
            XmlSchemas xsds = new XmlSchemas();
            XmlSchemaExporter schemaExporter = new XmlSchemaExporter(xsds);
            System.Type myType = this.GetType();
            XmlTypeMapping typeMapping = typeImporter.ImportTypeMapping(myType);
            schemaExporter.ExportTypeMapping(typeMapping);

            // The XSD gets the XML file's folder and base name: model.xml becomes model.xsd in the
            // same folder.
            string xsdFile = Path.Combine(Path.GetDirectoryName(xmlFile), Path.GetFileNameWithoutExtension(xmlFile) + ".xsd");
            using (StreamWriter stream = new StreamWriter(xsdFile, false)) {
                // Only the first generated schema is written.
                xsds[0].Write(stream);
            }

            // Updated before serialization so the XML refers to the XSD by file name only, not by
            // full path.
            xsiSchemaLocation = string.Format("http://www.w3.org/2001/XMLSchema {0}", Path.GetFileName(xsdFile));

            XmlSerializer xmlSer = new XmlSerializer(this.GetType());
            using (FileStream fs = new FileStream(xmlFile, FileMode.Create)) {
                using (MemoryStream mem = new MemoryStream()) {
                    xmlSer.Serialize(mem, this);
                    // GetBuffer can be longer than the data, so only Length bytes are searched and
                    // written.
                    byte[] data = mem.GetBuffer();
                    long len = mem.Length;
                    // Looks for the byte sequence "xsi_" only within the first 200 bytes. The
                    // bound len - 4 keeps data[i + 3] inside the data. The first hit is patched
                    // and the loop stops.
                    for (int i = 0; i < Math.Min(len - 4, 200); i++) {
                        if (data[i] == 'x' && data[i + 1] == 's' && data[i + 2] == 'i' && data[i + 3] == '_') {
                            data[i + 3] = (byte)':';
                            break;
                        }
                    }
                    fs.Write(data, 0, (int)len);
                }
            }
            // Returns true whenever it finishes; failures surface as exceptions.
            return true;
        }

        /// <summary>
        /// After the "resource:" prefix, the rest is an unanchored regular expression, not a
        /// literal name. For example, "Model.xml" also matches "App.Data.Model.xml", and "."
        /// matches any character.
        /// </summary>
        public static DatabaseModel ImportRdbms(string xmlFile) {
            DatabaseModel model = null;
            Stream stream = null;

            if (xmlFile.StartsWith("resource:")) {
                string xmlModel = xmlFile.Substring("resource:".Length);
                Regex rxModel = new Regex(xmlModel);
                List<System.Reflection.Assembly> assList = new List<Assembly>();

                // Collects the distinct assemblies of the call-stack frames, from the innermost
                // frame outward, so the callers' assemblies are searched first. Frames whose
                // method has no declaring type are skipped.
                StackTrace t = new StackTrace();
                StackFrame[] frames = t.GetFrames();
                System.Reflection.Assembly prevAss = null;
                for (int i = 0; i < frames.Length; i++) {
                    System.Reflection.MethodBase mb = frames[i].GetMethod();
                    System.Type type = mb.DeclaringType;
                    if (type == null)
                        continue;
                    System.Reflection.Assembly ass = type.Assembly;
                    if( ass == null )
                        continue;
                    if (ass.Equals(prevAss))
                        continue;
                    if( !assList.Contains(ass))
                        assList.Add(ass);
                    prevAss = ass;
                }
                // The first matching resource name in the first assembly that has one wins.
                foreach (Assembly current in assList) {
                    string[] names = current.GetManifestResourceNames();
                    if (names == null || names.Length == 0) {
                        continue;
                    }
                    foreach (string name in names) {
                        if (rxModel.IsMatch(name)) {
                            stream = current.GetManifestResourceStream(name);
                            break;
                        }
                    }
                    if (stream != null) {
                        break;
                    }
                }
                // Fallback: searches every assembly loaded in the domain, skipping dynamic ones.
                if (stream == null) {
                    // alle Assemblys durchlaufen
                    foreach (Assembly current in AppDomain.CurrentDomain.GetAssemblies()) {
                        if (current.IsDynamic) {
                            continue;
                        }
                        string[] names = current.GetManifestResourceNames();
                        if (names == null || names.Length == 0) {
                            continue;
                        }
                        foreach (string name in names) {
                            if (rxModel.IsMatch(name)) {
                                stream = current.GetManifestResourceStream(name);
                                break;
                            }
                        }
                        if (stream != null) {
                            break;
                        }
                    }
                }
  
            } else {
                // A plain path is opened as a file; a missing file throws here rather than
                // reaching the check below.
                stream = new StreamReader(xmlFile, false).BaseStream;
            }
            // Reached only when no assembly holds a matching resource.
            if (stream == null)
                throw new Exception(string.Format("Datenbank-Schema konnte aus der Quelle '{0}' nicht eingelesen werden", xmlFile));

            XmlSerializer xmlSer = new XmlSerializer(typeof(DatabaseModel));
            
            // The stream is disposed once deserialization ends, whether it succeeds or throws.
            using (stream) {
                model = (DatabaseModel)xmlSer.Deserialize(stream);
            }
            return model;
        }

        /// <summary>
        /// Besides schemas compared by Zeichen.EqNull, the exact string "dbo" and null count as the
        /// same schema. So a table stored with TABLE_SCHEMA "dbo" is found by GetTable("Orders").
        /// </summary>
        public Table GetTable(string name, string schemaName = null) {
            foreach (Table tab in Tables) {
                if (Eq(tab.Name, name) &&
                        (Zeichen.EqNull(tab.TABLE_SCHEMA, schemaName) || (tab.TABLE_SCHEMA == "dbo" && schemaName == null) || (tab.TABLE_SCHEMA == null && schemaName == "dbo"))) return tab;
            }
            return null;
        }

        /// <summary>
        /// Stops at the first table whose name matches, whatever its schema. If that table lacks
        /// the column, the result is null even if a table of the same name in another schema has
        /// it.
        /// </summary>
        public Column GetColumn(string tabName, string colName) {
            Column ret = null;
            foreach (Table tab in Tables) {
                if (Eq(tab.Name, tabName)) {
                    ret = tab.GetColumn(colName);
                    break;
                }
            }
            return ret;
        }

        public Trigger GetTrigger(string tabName, string triggerName) {
            Trigger ret = null;
            foreach (Table tab in Tables) {
                if (Eq(tab.Name, tabName)) {
                    ret = tab.GetTrigger(triggerName);
                    break;
                }
            }
            return ret;
        }
        public TableConstraint GetConstraint(string tabName, string consName) {
            TableConstraint ret = null;
            foreach (Table tab in Tables) {
                if (Eq(tab.Name, tabName)) {
                    ret = tab.GetConstraint(consName);
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Uses the same schema rule as GetTable, where "dbo" and null are treated as equal.
        /// </summary>
        public View GetView(string name, string schemaName) {
            foreach (View view in this.Views) {
                if (Zeichen.Eq(view.Name, name) &&
                        (Zeichen.EqNull(view.TABLE_SCHEMA, schemaName) || (view.TABLE_SCHEMA == "dbo" && schemaName == null) || (view.TABLE_SCHEMA == null && schemaName == "dbo")))
                    return view;
            }
            return null;
        }
        /// <summary>
        /// Matches on name only; procedures carry no schema test here.
        /// </summary>
        public Procedure GetProcedure(string name) {
            foreach (Procedure proc in this.Procedures) {
                if (Eq(proc.Name, name))
                    return proc;
            }
            return null;
        }

        #region IDisposable Member

        /// <summary>
        /// Dependencies is not cleared.
        /// </summary>
        public void Dispose() {
            Tables.Clear();
            Views.Clear();
            Procedures.Clear();
        }
        #endregion
    }
}
