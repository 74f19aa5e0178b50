using System;
using System.Collections.Generic;

namespace GameScenes.Data.Board.Interface
{
    /// <summary>
    /// The text of a board file, read. The file is lines of "Key values"; '#' starts a comment.
    ///   TimeBombCountDown 5            moves before a time bomb goes off, 0 for none
    ///   CubeChance Ruby:2 Topaz:1      weights of the cubes a random cube part becomes
    ///   DropChance Ruby:2 Topaz:1      weights of the cubes that refill the board (CubeChance if absent)
    ///   Bonus 10 2                     in time-attack levels, 10% of new cubes carry 2 seconds
    ///   Board                          then one line per row, top row first, cells split by spaces;
    ///                                  a cell is its symbols split by commas, such as "N,R" or "N,Ru,WL1"
    /// </summary>
    public class BoardFile
    {
        public int TimeBombCountDown { get; private set; }
        public List<KeyValuePair<CubeType, int>> CubeChances { get; private set; }
        public List<KeyValuePair<CubeType, int>> DropChances { get; private set; }
        public int BonusPercent { get; private set; }
        public int BonusValue { get; private set; }
        // Cell symbols by [row][column].
        public List<List<string>> Cells { get; private set; }

        private BoardFile()
        {
            CubeChances = new List<KeyValuePair<CubeType, int>>();
            DropChances = new List<KeyValuePair<CubeType, int>>();
            Cells = new List<List<string>>();
        }

        /// <summary>
        /// Throws FormatException on a line it does not know, an unknown cube name, rows of
        /// different lengths or no rows at all.
        /// </summary>
        public static BoardFile Parse(string text)
        {
            BoardFile file = new BoardFile();
            bool inBoard = false;
            foreach (string rawLine in text.Split('\n'))
            {
                string line = rawLine;
                int comment = line.IndexOf('#');
                if (comment >= 0)
                    line = line.Substring(0, comment);
                string[] words = line.Split(new char[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                if (inBoard)
                {
                    if (file.Cells.Count > 0 && words.Length != file.Cells[0].Count)
                        throw new FormatException("Board row " + file.Cells.Count + " has " + words.Length + " cells, not " + file.Cells[0].Count);
                    file.Cells.Add(new List<string>(words));
                    continue;
                }
                switch (words[0])
                {
                    case "TimeBombCountDown":
                        file.TimeBombCountDown = parseNumber(words, 1);
                        break;
                    case "CubeChance":
                        file.CubeChances = parseChances(words);
                        break;
                    case "DropChance":
                        file.DropChances = parseChances(words);
                        break;
                    case "Bonus":
                        file.BonusPercent = parseNumber(words, 1);
                        file.BonusValue = parseNumber(words, 2);
                        break;
                    case "Board":
                        inBoard = true;
                        break;
                    default:
                        throw new FormatException("Unknown board file line: " + line.Trim());
                }
            }
            if (file.Cells.Count == 0)
                throw new FormatException("The board file has no rows");
            if (file.DropChances.Count == 0)
                file.DropChances = file.CubeChances;
            return file;
        }

        private static int parseNumber(string[] words, int index)
        {
            int value;
            if (index >= words.Length || !int.TryParse(words[index], out value))
                throw new FormatException(words[0] + " needs a number");
            return value;
        }

        private static List<KeyValuePair<CubeType, int>> parseChances(string[] words)
        {
            List<KeyValuePair<CubeType, int>> chances = new List<KeyValuePair<CubeType, int>>();
            for (int i = 1; i < words.Length; i++)
            {
                string[] pair = words[i].Split(':');
                CubeType type;
                int weight;
                if (pair.Length != 2 || !Enum.TryParse(pair[0], out type) || !Enum.IsDefined(typeof(CubeType), type) || !int.TryParse(pair[1], out weight))
                    throw new FormatException("Bad chance '" + words[i] + "' in " + words[0]);
                chances.Add(new KeyValuePair<CubeType, int>(type, weight));
            }
            return chances;
        }
    }
}
