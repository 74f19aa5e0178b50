/*
 * Builds a symbol-to-BoardObjectType dictionary from BoardSymbolReference.xml and looks up symbols
 * by object name. InitialBoardSymbolData must run before GetSymbolFromObjectname, and
 * IsInstantiate reports whether the last load succeeded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using GameScenes.Data;

namespace GameScenes.Utils.Board
{
    public static class BoardSymbolUtil
    {
        private static bool _isInit = false;
        private static Dictionary<string, int> buf;

        public static bool IsInstantiate
        {
            get { return _isInit; }
            private set { _isInit = value; }
        }

        public static Dictionary<string, BoardObjectType> BoardSymbolDictionary { get; private set; }

        /// <summary>
        /// Clears the flag and replaces the dictionary before loading, so a failed load leaves
        /// IsInstantiate false and the dictionary empty or partly filled. Any exception is caught
        /// and reported as false.
        /// </summary>
        public static bool InitialBoardSymbolData()
        {
            IsInstantiate = false;
            BoardSymbolDictionary = new Dictionary<string, BoardObjectType>();
            try
            {
                string xmlData = FileManager.LoadAppFile("BoardSymbolReference.xml");
                XmlReader stream = XmlReader.Create(new StringReader(xmlData));
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(stream);
                if (xmlDoc != null)
                {
                    // Reads the entries as children of the document's second child node, which is
                    // the root element when the file begins with an XML declaration.
                    foreach (XmlNode childNode in xmlDoc.ChildNodes[1].ChildNodes)
                    {
                        // Entries without a Name are skipped, and a repeated name keeps its first
                        // entry.
                        if (childNode["Name"] == null)
                            continue;
                        string name = childNode["Name"].InnerXml;
                        if (BoardSymbolDictionary.ContainsKey(name))
                            continue;
                        // A missing Symbol or TypeName throws, as does a symbol already used under
                        // another name, and either case fails the whole load.
                        string symbol = childNode["Symbol"].InnerXml;
                        string typeName = childNode.Attributes["TypeName"].Value;
                        BoardObjectType boardObjectType = new BoardObjectType();
                        // Matching is case-insensitive, and an unrecognised TypeName leaves
                        // DataType at its default value.
                        switch (typeName.ToLowerInvariant())
                        {
                            case "boardtile":
                                boardObjectType.DataType = BoardObjectType.ObjectType.Tile;
                                break;
                            case "cube":
                                boardObjectType.DataType = BoardObjectType.ObjectType.Cube;
                                break;
                            case "obstacle":
                                boardObjectType.DataType = BoardObjectType.ObjectType.Obstacle;
                                break;
                            case "portal":
                                boardObjectType.DataType = BoardObjectType.ObjectType.Portal;
                                break;
                            case "wall":
                                boardObjectType.DataType = BoardObjectType.ObjectType.Wall;
                                break;
                        }
                        boardObjectType.Name = name;
                        boardObjectType.Symbol = symbol;
                        BoardSymbolDictionary.Add(symbol, boardObjectType);
                    }
                }
                IsInstantiate = true;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Scans every entry with a case-insensitive name comparison and returns the symbol of the
        /// first match, or an empty string when none matches.
        /// </summary>
        public static string GetSymbolFromObjectname(string name)
        {
            string result = string.Empty;
            foreach (string symbol in BoardSymbolDictionary.Keys)
            {
                BoardObjectType check = BoardSymbolDictionary[symbol];
                if (check.Name.ToLowerInvariant() == name.ToLowerInvariant())
                {
                    return check.Symbol;
                }
            }
            return result;
        }
    }
}
