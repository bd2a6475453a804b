/*
 * Keeps a registry of local workspaces in an XML file whose root element holds one ws element per
 * workspace, each with Name and FolderPath attributes. createWorkspaceListXML creates the file
 * with a Workspaces root when it is absent. Every other method loads the file afresh from
 * MainWindowWpf.getWorksXMLPath(), searches or edits the root's direct children, and some of them
 * save it back. Name and folder matching is ordinal and ignores case, and failures are shown in a
 * message box while the method returns its default result.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;

namespace sld3DExpExchangeAddin
{
    class XmlWorkspaceInfo
    {
        /// <summary>
        /// Used only by createWorkspaceListXML, which creates and closes it within the same call.
        /// </summary>
        private XmlWriter m_XMLWriter;
        /// <summary>
        /// Returns the path to workspaces.xml in the workspace folder and leaves an existing file
        /// untouched. A new file gets a Workspaces root whose wsFolder attribute holds that folder.
        /// The path is returned even when writing failed.
        /// </summary>
        public string createWorkspaceListXML()
        {
            string wpPath = MainWindowWpf.getWorkspaceFolder();
            string xmlPath = wpPath + @"\" + "workspaces.xml";
            if (File.Exists(xmlPath))
                return xmlPath;
            try
            {
                m_XMLWriter = XmlWriter.Create(xmlPath);

                m_XMLWriter.WriteStartElement("Workspaces");
                //Top Node Attr: workspace Path where all workspaces are stored locally, right now same as user profile.
                m_XMLWriter.WriteAttributeString("wsFolder", wpPath);
                m_XMLWriter.WriteEndElement();
                m_XMLWriter.Flush();
                m_XMLWriter.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return xmlPath;
        }
        /// <summary>
        /// Checks the root's direct children for a Name equal to workspaceName while ignoring case,
        /// so "Alpha" matches "alpha". It does not check that the file exists first: a missing file
        /// fails inside Load, the message box shows, and the result is false.
        /// </summary>
        public bool isWorkspceNameAdded(string workspaceName)
        {
            bool bReurn = false;
            try
            {
                XmlDocument docXML = new XmlDocument();
                docXML.Load(MainWindowWpf.getWorksXMLPath());
                XmlNode root = docXML.DocumentElement;
                foreach (XmlNode node in root.ChildNodes)
                {
                    if (String.Compare(node.Attributes["Name"]?.InnerText, workspaceName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        bReurn = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return bReurn;
        }
        /// <summary>
        /// Appends a ws element even when the name is already listed; isWorkspceNameAdded is the
        /// check for that. The new element goes last, so getWorkspaceNames also lists it last.
        /// </summary>
        public bool addWorkspace(string workspaceName, string workspacePath)
        {
            bool bReturn = false;
            string xmlPath = MainWindowWpf.getWorksXMLPath();
            if (!File.Exists(xmlPath))
            {
                MessageBox.Show(MainWindowWpf.ResString.GetResourceString(ResourceStrings.Invalid_file_path) + "  " + xmlPath);
                return bReturn;
            }
            try
            {
                XmlDocument docXML = new XmlDocument();
                docXML.Load(xmlPath);
                XmlNode root = docXML.DocumentElement;
                XmlElement nameNode = docXML.CreateElement("ws");
                nameNode.SetAttribute("FolderPath", workspacePath);
                nameNode.SetAttribute("Name", workspaceName);
                root.AppendChild(nameNode); ;
                docXML.Save(xmlPath);
                bReturn = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            return bReturn;

        }
        /// <summary>
        /// Renames only the first entry whose Name matches. The file is saved inside the loop at
        /// that match, so when nothing matches no file is written and the result is false.
        /// </summary>
        public bool updateWorkspaceNameinXML(string workspaceSrcName, string workspaceDstName)
        {
            bool bResult = false;
            string xmlPath = MainWindowWpf.getWorksXMLPath();
            if (!File.Exists(xmlPath))
            {
                MessageBox.Show(MainWindowWpf.ResString.GetResourceString(ResourceStrings.Invalid_file_path) + "  " + xmlPath);
                return bResult;
            }
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(xmlPath);
                XmlNode root = xmlDoc.DocumentElement;
                foreach (XmlNode node in root.ChildNodes)
                {
                    if (String.Compare(node.Attributes["Name"]?.InnerText, workspaceSrcName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        node.Attributes["Name"].Value = workspaceDstName;
                        bResult = true;
                        xmlDoc.Save(xmlPath);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return bResult;

        }
        /// <summary>
        /// Removes only the first matching entry. The break stops the loop from going on over
        /// root.ChildNodes, which RemoveChild has just changed. The file is saved whether or not an
        /// entry was found.
        /// </summary>
        public bool deleteWorkspace(string workspaceName)
        {
            bool bReturn = false;
            string xmlPath = MainWindowWpf.getWorksXMLPath();
            if (!File.Exists(xmlPath))
            {
                MessageBox.Show(MainWindowWpf.ResString.GetResourceString(ResourceStrings.Invalid_file_path) + "  " + xmlPath);
                return bReturn;
            }
            try
            {
                XmlDocument docXML = new XmlDocument();
                docXML.Load(xmlPath);
                XmlNode root = docXML.DocumentElement;
                foreach (XmlNode node in root.ChildNodes)
                {
                    if (String.Compare(node.Attributes["Name"]?.InnerText, workspaceName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        root.RemoveChild(node);
                        bReturn = true;
                        break;
                    }
                }
                docXML.Save(xmlPath);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            return bReturn;

        }

        /// <summary>
        /// Reverse lookup by FolderPath using a plain string comparison, so C:\ws\A and C:\ws\A\
        /// count as different folders. It returns an empty string when nothing matches and null
        /// when the matching entry has no Name. The file is saved back after the search as well.
        /// </summary>
        public string getWorkspceNameofFolder(string workspaceFolderLocal)
        {
            string workspceName = "";
            string xmlPath = "";
            xmlPath = MainWindowWpf.getWorksXMLPath();
            if (!File.Exists(xmlPath))
            {
                MessageBox.Show(MainWindowWpf.ResString.GetResourceString(ResourceStrings.Invalid_file_path) + "  " + xmlPath);
                return workspceName;
            }
            try
            {
                XmlDocument docXML = new XmlDocument();
                docXML.Load(xmlPath);
                XmlNode root = docXML.DocumentElement;

                foreach (XmlNode node in root.ChildNodes)
                {
                    if (String.Compare(node.Attributes["FolderPath"]?.InnerText, workspaceFolderLocal, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        workspceName = node.Attributes["Name"]?.InnerText;
                        break;
                    }
                }
                docXML.Save(xmlPath);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            return workspceName;

        }
        /// <summary>
        /// Looks up FolderPath by Name while ignoring case. It returns an empty string when nothing
        /// matches and null when the match has no FolderPath, and it saves the file back
        /// afterwards.
        /// </summary>
        public string getFolderofWorkspace(string workspaceName)
        {
            string workspaceFolderLocal = "";
            string xmlPath = MainWindowWpf.getWorksXMLPath();
            if (!File.Exists(xmlPath))
            {
                MessageBox.Show(MainWindowWpf.ResString.GetResourceString(ResourceStrings.Invalid_file_path) + "  " + xmlPath);
                return workspaceFolderLocal;
            }
            try
            {
                XmlDocument docXML = new XmlDocument();
                docXML.Load(xmlPath);
                // retrieve the root node
                XmlNode root = docXML.DocumentElement;

                foreach (XmlNode node in root.ChildNodes)
                {
                    if (String.Compare(node.Attributes["Name"]?.InnerText, workspaceName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        workspaceFolderLocal = node.Attributes["FolderPath"]?.InnerText;
                        break;
                    }
                }
                docXML.Save(xmlPath);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            return workspaceFolderLocal;
        }
        /// <summary>
        /// An entry without a Name attribute adds null to the list. A missing registry shows a
        /// message and returns the empty list.
        /// </summary>
        public List<string> getWorkspaceNames()
        {
            // Names come in document order, so entries appended by addWorkspace appear last.
            List<string> lstWorkspaceNames = new List<string>();
            string xmlPath = MainWindowWpf.getWorksXMLPath();
            if (!File.Exists(xmlPath))
            {
                MessageBox.Show(MainWindowWpf.ResString.GetResourceString(ResourceStrings.Invalid_file_path) + "  " + xmlPath);
                return lstWorkspaceNames;
            }
            try
            {
                XmlDocument docXML = new XmlDocument();
                docXML.Load(xmlPath);
                XmlNode root = docXML.DocumentElement;

                foreach (XmlNode node in root.ChildNodes)
                {
                    string wsName = node.Attributes["Name"]?.InnerText;
                    lstWorkspaceNames.Add(wsName);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return lstWorkspaceNames;
        }
    }

}
