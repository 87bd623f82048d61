using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using CalleFen.Platform.Xml.Schemas;

namespace CalleFen.Tools.ConstGenerator
{
    /// <summary>
    /// Constants generator class
    /// </summary>
    public sealed class ConstGenerator
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="language">Programming language</param>
        /// <param name="namespace">Namespace</param>
        public ConstGenerator(string language, string @namespace)
        {
            _language = language.Trim();
            _namespace = @namespace.Trim();
            _reservedFields = new HashSet<string>();
            _reservedFields.Add("ID");
            _reservedFields.Add("Alias");
        }

        #endregion
        #region Public methods

        /// <summary>
        /// Generate a constants source code from an XML card definition.
        /// </summary>
        /// <param name="input">XML card definition as a string</param>
        /// <returns>Generated source code</returns>
        public string GenerateCodeFromXml(string input)
        {
            string errorInfo = string.Empty;
            bool error = false;
            return GenerateCodeFromXml(input, out error, out errorInfo);
        }

        /// <summary>
        /// Generate a constants source code from an XML card definition.
        /// </summary>
        /// <param name="input">XML card definition as a string</param>
        /// <param name="error">Error indication</param>
        /// <param name="errorInfo">Error information</param>
        /// <returns>Generated source code</returns>
        public string GenerateCodeFromXml(string input, out bool error, out string errorInfo)
        {
            error = false;
            errorInfo = string.Empty;
            StringWriter resultWriter = new StringWriter();
            try
            {
                _CardDef = (CardDefinition)DeserializeXml(input, typeof(CardDefinition));
                ReadAllSections(_CardDef.Sections);
                if (_language == "VB")
                {
                    GenerateConstantsVB(resultWriter);
                }
                else
                {
                    GenerateConstants(resultWriter);
                }
            }
            catch (Exception e)
            {
                error = true;
                errorInfo = string.Format("***INTERNAL ERROR*** An unhandled exception occured: {0}", e.ToString());
                resultWriter.Write("\n" + errorInfo + "\n");
            }
            resultWriter.Flush();
            return resultWriter.ToString();
        }
        #endregion
        #region Helper methods

        /// <summary>
        /// Get the DateTime.Now to inject into a generated file
        /// </summary>
        /// <returns></returns>
        private DateTime GetDateTime()
        {
            return DateTime.Now;
        }

        /// <summary>
        /// Whether namespace attribute is present
        /// </summary>
        /// <returns></returns>
        private bool EmitNamespace()
        {
            return _namespace.Length > 0;
        }

        /// <summary>
        /// Get namespace name
        /// </summary>
        /// <returns></returns>
        private string GetNamespace()
        {
            return _namespace;
        }

        /// <summary>
        /// Get card ID
        /// </summary>
        /// <returns></returns>
        private string GetCardID()
        {
            return GetValue(_CardDef.ID, Guid.Empty.ToString());
        }

        /// <summary>
        /// Get card alias
        /// </summary>
        /// <returns></returns>
        private string GetCardAlias()
        {
            return GetValue(_CardDef.Alias, "NOT_DEFINED");
        }

        /// <summary>
        /// Advance to the next Section
        /// </summary>
        /// <returns></returns>
        private bool GetNextSection()
        {
            if (_AllSections.Count <= _CurrentSection)
            {
                _CurrentSection = 0;
                return false;
            }

            _CurrentSectionInfo = (SectionType)_AllSections[_CurrentSection++];
            return true;
        }

        /// <summary>
        /// Get the current section ID
        /// </summary>
        /// <returns></returns>
        private string GetSectionID()
        {
            return GetValue(_CurrentSectionInfo.ID, Guid.Empty.ToString());
        }

        /// <summary>
        /// Get the current section alias
        /// </summary>
        /// <returns></returns>
        private string GetSectionAlias()
        {
            return GetValue(_CurrentSectionInfo.Alias, "NOT_DEFINED");
        }

        /// <summary>
        /// Advance to the next field
        /// </summary>
        /// <returns></returns>
        private bool GetNextField()
        {
            if (_CurrentSectionInfo.Field == null || _CurrentSectionInfo.Field.Length <= _CurrentField)
            {
                _CurrentField = 0;
                return false;
            }

            _CurrentFieldInfo = _CurrentSectionInfo.Field[_CurrentField++];
            return true;
        }

        /// <summary>
        /// Get the current field alias
        /// </summary>
        /// <returns></returns>
        private string GetFieldAlias()
        {
            return GetValue(_CurrentFieldInfo.Alias, "NOT_DEFINED");
        }

        private string GetUniqueFieldAlias(string alias)
        {
            if (_reservedFields.Contains(alias))
            {
                var usedNames = new HashSet<string>();
                foreach (FieldType fi in _CurrentSectionInfo.Field)
                {
                    usedNames.Add(fi.Alias);
                }

                int counter = 1;
                string uniqueAlias = string.Empty;
                while (true)
                {
                    uniqueAlias = string.Format("{0}{1}", alias, counter++);
                    if (! usedNames.Contains(uniqueAlias))
                    {
                        break;
                    }
                }

                return uniqueAlias;
            }

            return alias;
        }

        /// <summary>
        /// Advance to the next RefField.
        /// </summary>
        /// <returns></returns>
        private bool GetNextLinkedField()
        {
            if (_CurrentFieldInfo.RefFields == null || _CurrentFieldInfo.RefFields.Length <= _currentLinkedField)
            {
                _currentLinkedField = 0;
                return false;
            }

            _currentLinkedFieldInfo = _CurrentFieldInfo.RefFields[_currentLinkedField++];
            return true;
        }

        /// <summary>
        /// Get the current RefField alias;
        /// </summary>
        /// <returns></returns>
        private string GetLinkedFieldAlias()
        {
            return GetValue(_currentLinkedFieldInfo.Alias, GetValue(_currentLinkedFieldInfo.Value, "NOT_DEFINED"));
        }

        #endregion
        #region Lists & Arrays

        private CardDefinition _CardDef;
        private ArrayList _AllSections = new ArrayList();
        private SectionType _CurrentSectionInfo;
        private FieldType _CurrentFieldInfo;
        private int _CurrentSection = 0;
        private int _CurrentField = 0;
        private FieldTypeRefField _currentLinkedFieldInfo;
        private int _currentLinkedField = 0;
        private string _language;
        private string _namespace;
        private HashSet<string> _reservedFields;

        //------------------------------------------------------------
        // AllSections
        //------------------------------------------------------------
        // Collects all sections from a card definition 'sections' list
        private void ReadAllSections(SectionType[] sections)
        {
            if (sections == null)
            {
                return;
            }

            foreach (SectionType sect in sections)
            {
                _AllSections.Add(sect);
                ReadAllSections(sect.Section);
            }
        }

        #endregion
        #region DeserializeXml

        /// <summary>
        /// Deserialize XML data
        /// </summary>
        /// <param name="xmlData"></param>
        /// <param name="objType"></param>
        /// <returns></returns>
        private object DeserializeXml(string xmlData, Type objType)
        {
            using (StringReader sr = new StringReader(xmlData))
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.DtdProcessing = DtdProcessing.Ignore;
                settings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(sr, settings))
                {
                    XmlSerializer serializer = new XmlSerializer(objType);
                    return serializer.Deserialize(reader);
                }
            }
        }

        #endregion
        #region General member functions

        /// <summary>
        /// Get the specified value with a default if not defined
        /// </summary>
        /// <param name="val">Value</param>
        /// <param name="defaultValue">Default value</param>
        /// <returns></returns>
        private string GetValue(string val, string defaultValue)
        {
            if (val == null)
            {
                return defaultValue;
            }

            val = val.Trim();
            return (val.Length == 0 ? defaultValue : val);
        }

        #endregion
        #region CodeGen Member Functions

        #region GenerateConstants

        // GenerateConstants generator
        [System.CodeDom.Compiler.GeneratedCodeAttribute("StencilGenerator", "1.0.0.0")]
        private void GenerateConstants (TextWriter writer)
        {
         writer.Write("\r\n//------------------------------------------------------------------------------\r\n" +
            "// <autogenerated>\r\n//     This code was generated by a tool.\r\n//\r\n//     Changes to th" +
            "is file may cause incorrect behavior and will be lost if\r\n//     the code is regenerated.\r" +
            "\n//\r\n//     Created: ");
         writer.Write(GetDateTime());
         writer.Write("\r\n// </autogenerated>\r\n//------------------------------------------------------------" +
            "------------------\r\nusing System;\r\n\r\n");
 if (EmitNamespace()) {
         writer.Write("\r\nnamespace ");
         writer.Write(GetNamespace());
         writer.Write("\r\n{\r\n");
 } 
         writer.Write("\r\n\t/// <summary>\r\n\t/// ");
         writer.Write(GetCardAlias());
         writer.Write(" constants\r\n\t/// </summary>\r\n\tpublic static class ");
         writer.Write(GetCardAlias());
         writer.Write("\r\n\t{\r\n\t\t/// <summary>\r\n\t\t/// ");
         writer.Write(GetCardAlias());
         writer.Write(" card identifier\r\n\t\t/// </summary>\r\n\t\tpublic static readonly Guid ID = new Guid" +
            "(\"");
         writer.Write(GetCardID());
         writer.Write("\");\r\n\r\n\t\t/// <summary>\r\n\t\t/// ");
         writer.Write(GetCardAlias());
         writer.Write(" card alias\r\n\t\t/// </summary>\r\n\t\tpublic const string Alias = \"");
         writer.Write(GetCardAlias());
         writer.Write("\";\r\n\r\n");
 while (GetNextSection()) { 
         writer.Write("\r\n\t\t/// <summary>\r\n\t\t/// ");
         writer.Write(GetSectionAlias());
         writer.Write(" section constants\r\n\t\t/// </summary>\r\n\t\tpublic static class ");
         writer.Write(GetSectionAlias());
         writer.Write("\r\n\t\t{\r\n\t\t\t/// <summary>\r\n\t\t\t/// ");
         writer.Write(GetSectionAlias());
         writer.Write(" section identifier\r\n\t\t\t/// </summary>\r\n\t\t\tpublic static readonly Guid ID = " +
            "new Guid(\"");
         writer.Write(GetSectionID());
         writer.Write("\");\r\n\r\n\t\t\t/// <summary>\r\n\t\t\t/// ");
         writer.Write(GetSectionAlias());
         writer.Write(" section identifier\r\n\t\t\t/// </summary>\r\n\t\t\tpublic const string Alias = \"");
         writer.Write(GetSectionAlias());
         writer.Write("\";\r\n\r\n");
  while (GetNextField()) { 
         writer.Write("\r\n\t\t\t/// <summary>\r\n\t\t\t/// ");
         writer.Write(GetFieldAlias());
         writer.Write(" field\r\n\t\t\t/// </summary>\r\n\t\t\tpublic const string ");
         writer.Write(GetUniqueFieldAlias(GetFieldAlias()));
         writer.Write(" = \"");
         writer.Write(GetFieldAlias());
         writer.Write("\";\r\n\t\t");
 while (GetNextLinkedField()) { 
         writer.Write("\r\n\t\t\t/// <summary>\r\n\t\t\t/// ");
         writer.Write(GetLinkedFieldAlias());
         writer.Write(" field\r\n\t\t\t/// </summary>\r\n\t\t\tpublic const string ");
         writer.Write(GetLinkedFieldAlias());
         writer.Write(" = \"");
         writer.Write(GetLinkedFieldAlias());
         writer.Write("\";\r\n\t\t");
 } 
         writer.Write("\r\n");
 } 
         writer.Write("\r\n\t\t}\r\n\r\n");
 } 
         writer.Write("\r\n\t}\r\n");
 if (EmitNamespace()) {
         writer.Write("\r\n}\r\n");
 } 
        }

        // GenerateConstantsVB generator
        [System.CodeDom.Compiler.GeneratedCodeAttribute("StencilGenerator", "1.0.0.0")]
        private void GenerateConstantsVB (TextWriter writer)
        {
         writer.Write("\r\n'------------------------------------------------------------------------------\r\n" +
            "' <autogenerated>\r\n'     This code was generated by a tool.\r\n'\r\n'     Changes to th" +
            "is file may cause incorrect behavior and will be lost if\r\n'     the code is regenerated.\r" +
            "\n'\r\n'     Created: ");
         writer.Write(GetDateTime());
         writer.Write("\r\n' </autogenerated>\r\n'-------------------------------------------------------------" +
            "-----------------\r\nImports System\r\n\r\n");
 if (EmitNamespace()) {
         writer.Write("\r\nNamespace ");
         writer.Write(GetNamespace());
         writer.Write("\r\n\r\n");
 } 
         writer.Write("\r\n\t''' <summary>\r\n\t''' ");
         writer.Write(GetCardAlias());
         writer.Write(" constants\r\n\t''' </summary>\r\n\tPublic NotInheritable Class ");
         writer.Write(GetCardAlias());
         writer.Write("\r\n\r\n\t\t''' <summary>\r\n\t\t''' ");
         writer.Write(GetCardAlias());
         writer.Write(" card identifier\r\n\t\t''' </summary>\r\n\t\tPublic Shared ReadOnly ID As Guid = New Gu" +
            "id(\"");
         writer.Write(GetCardID());
         writer.Write("\")\r\n\r\n\t\t''' <summary>\r\n\t\t''' ");
         writer.Write(GetCardAlias());
         writer.Write(" card alias\r\n\t\t''' </summary>\r\n\t\tPublic Const [Alias] As String = \"");
         writer.Write(GetCardAlias());
         writer.Write("\"\r\n\r\n");
 while (GetNextSection()) { 
         writer.Write("\r\n\t\t''' <summary>\r\n\t\t''' ");
         writer.Write(GetSectionAlias());
         writer.Write(" section constants\r\n\t\t''' </summary>\r\n\t\tPublic NotInheritable Class ");
         writer.Write(GetSectionAlias());
         writer.Write("\r\n\r\n\t\t\t''' <summary>\r\n\t\t\t''' ");
         writer.Write(GetSectionAlias());
         writer.Write(" section identifier\r\n\t\t\t''' </summary>\r\n\t\t\tPublic Shared ReadOnly ID As Guid = " +
            "New Guid(\"");
         writer.Write(GetSectionID());
         writer.Write("\")\r\n\r\n\t\t\t''' <summary>\r\n\t\t\t''' ");
         writer.Write(GetSectionAlias());
         writer.Write(" section identifier\r\n\t\t\t''' </summary>\r\n\t\t\tPublic Const [Alias] As String = \"");
         writer.Write(GetSectionAlias());
         writer.Write("\"\r\n\r\n");
  while (GetNextField()) { 
         writer.Write("\r\n\t\t\t''' <summary>\r\n\t\t\t''' ");
         writer.Write(GetFieldAlias());
         writer.Write(" field\r\n\t\t\t''' </summary>\r\n\t\t\tPublic Const ");
         writer.Write(GetUniqueFieldAlias(GetFieldAlias()));
         writer.Write(" As String = \"");
         writer.Write(GetFieldAlias());
         writer.Write("\"\r\n\t\t");
 while (GetNextLinkedField()) { 
         writer.Write("\r\n\t\t\t''' <summary>\r\n\t\t\t''' ");
         writer.Write(GetLinkedFieldAlias());
         writer.Write(" field\r\n\t\t\t''' </summary>\r\n\t\t\tPublic Const ");
         writer.Write(GetLinkedFieldAlias());
         writer.Write(" As String = \"");
         writer.Write(GetLinkedFieldAlias());
         writer.Write("\"\r\n\t\t");
 } 
         writer.Write("\r\n");
 } 
         writer.Write("\r\n\t\tEnd Class\r\n\r\n");
 } 
         writer.Write("\r\n\tEnd Class\r\n");
 if (EmitNamespace()) {
         writer.Write("\r\nEnd Namespace\r\n");
 } 
        }
        #endregion

        #endregion
    }
}
