/*
 * Builds board tile data from a level's tile symbol and fills each tile with the cubes, portals
 * and walls that its symbol lists. A symbol is a comma-separated set of components, and each
 * component is looked up in BoardSymbolUtil.BoardSymbolDictionary. The first component mapped to a
 * board tile type picks which tile class is created. The normal and objective builders then walk
 * every component again and spawn contents through CubeManager, PortalManager, WallManager and
 * RegrowCageManager. Random cubes are drawn from a weighted list built from the level's cube
 * chances, in which each type appears as many times as its chance value.
 */
using System;
using System.Collections.Generic;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Portal;
using GameScenes.Utils.GameObject;
using UnityEngine;

namespace GameScenes.Utils.Board
{
    /// <summary>
    /// Holds no state; each call works only from its arguments and the shared managers it writes
    /// into.
    /// </summary>
    public static class BoardTileFactory
    {

        /// <summary>
        /// Creates a board tile from its symbol.
        /// </summary>
        /// <returns>The board tile, or null if no tile symbol is found.</returns>
        /// <param name="symbol">Comma separated tile symbol.</param>
        public static GameScenes.Data.Board.GenericBoardTileData InitBoardTileFromSymbol(string symbol, int positionX, int positionY, List<BoardData.CubeChance> cubeChanceList)
        {
            // Components are not trimmed, so a space after a comma makes that component a
            // different dictionary key.
            string[] componentSymbol = symbol.Split(',');
            foreach (var item in componentSymbol)
            {
                // Components that are not keys, or that map to non-tile types such as cubes, are
                // skipped here; the first tile-type component ends the search with a return.
                if (BoardSymbolUtil.BoardSymbolDictionary.ContainsKey(item))
                {
                    var objectType = BoardSymbolUtil.BoardSymbolDictionary[item];
                    if (objectType != null && objectType.DataType == GameScenes.Data.BoardObjectType.ObjectType.BoardTile)
                    {
                        // Matching ignores the letter case of the dictionary name. Any other
                        // tile-type name falls through to a normal tile.
                        switch (objectType.Name.ToLowerInvariant())
                        {
                            case "normalboardtile":
                                {
                                    // Generate normal tile
                                    GameScenes.Data.Board.GenericBoardTileData normalTile = new GameScenes.Data.Board.NormalBoardTile();
                                    normalTile = GenerateNormalBoardTileComponent(componentSymbol, positionX, positionY, cubeChanceList);
                                    return normalTile;
                                }
                            case "emptyboardtile":
                                {
                                    // Generate empty tile
                                    GameScenes.Data.Board.GenericBoardTileData emptyTile = new GameScenes.Data.Board.EmptyBoardTile();
                                    // Empty and empty-block tiles keep only their position; any
                                    // other components in the symbol are ignored for them.
                                    emptyTile = GenerateEmptyBoardTileComponent(componentSymbol, positionX, positionY);
                                    return emptyTile;
                                }
                            case "emptyblockboardtile":
                                {
                                    // Generate empty block tile
                                    GameScenes.Data.Board.GenericBoardTileData emptyBlockTile = new GameScenes.Data.Board.EmptyBlockBoardTile();
                                    emptyBlockTile = GenerateEmptyBlockBoardTileComponent(componentSymbol, positionX, positionY);
                                    return emptyBlockTile;
                                }
                            case "objectiveboardtile":
                                {
                                    // Generate objective tile
                                    GameScenes.Data.Board.GenericBoardTileData objectiveTile = new ObjectiveBoardTile();
                                    // Objective tiles get cubes and portals like normal tiles, but
                                    // wall components have no effect on them.
                                    objectiveTile = GenerateObjecttiveTileComponent (componentSymbol, positionX, positionY, cubeChanceList);

                                    return objectiveTile;
                                }
                            default:
                                {
                                    // Generate normal tile
                                    GameScenes.Data.Board.GenericBoardTileData normalTile = new GameScenes.Data.Board.NormalBoardTile();
                                    normalTile = GenerateNormalBoardTileComponent(componentSymbol, positionX, positionY, cubeChanceList);
                                    return normalTile;
                                }
                        }
                    }
                }
            }
            // Null means that no component of the symbol named a board tile type.
            return null;
        }

        #region TILE_CUBE
        /// <summary>
        /// Builds a list in which each chance entry's type appears GenerateChance times, then picks
        /// one entry uniformly. Example: chances of 3 for one type and 1 for another give a
        /// four-entry list, so the first type comes back three times in four on average. Entries
        /// with a chance of zero or less add nothing.
        /// </summary>
        public static CubeType GenerateRandomCubeType(List<BoardData.CubeChance> cubeChanceList)
        {
            CubeType type;
            List<CubeType> generateList = new List<CubeType>();
            foreach (var item in cubeChanceList)
                for (int i = 0; i < item.GenerateChance; i++)
                    generateList.Add((CubeType)item.Type);


            int totalGenerateChance = generateList.Count;
            int randomNumber = UnityEngine.Random.Range(0, totalGenerateChance);

            // Clamps the drawn index to the last entry of the list.
            if (randomNumber >= totalGenerateChance)
                randomNumber = totalGenerateChance - 1;

            type = generateList[randomNumber];
            return type;
        }


        /// <summary>
        /// Walks every component, including the tile component itself, which matches none of the
        /// branches below. Each cube component makes its own spawn call into this tile, in
        /// component order.
        /// </summary>
        private static GameScenes.Data.Board.NormalBoardTile GenerateNormalBoardTileComponent(string[] componentSymbol, int positionX, int positionY, List<BoardData.CubeChance> cubeChanceList)
        {

            GameScenes.Data.Board.NormalBoardTile normalBoardTile = new GameScenes.Data.Board.NormalBoardTile();
            normalBoardTile.PositionInBoard = new Vector2(positionX, positionY);

            // Same weighted list as in GenerateRandomCubeType, built once so every random cube
            // component on this tile draws from it.
            List<CubeType> generateList = new List<CubeType>();
            foreach (var item in cubeChanceList)
                for (int i = 0; i < item.GenerateChance; i++)
                    generateList.Add((CubeType)item.Type);


            foreach (var symbol in componentSymbol)
            {
                string symbolKey;

                // A hyphenated component keeps only its text up to and including the first hyphen
                // as the key, so any suffix does not affect the lookup. Example: "ab-12" is looked
                // up as "ab-".
                if (symbol.Contains("-"))
                {
                    symbolKey = symbol.Substring(0, symbol.IndexOf('-') + 1);
                }
                else
                {
                    symbolKey = symbol;
                }

                // The indexer is used without a key check, so a component missing from the
                // dictionary throws KeyNotFoundException and stops building the tile.
                GameScenes.Data.BoardObjectType objectType = BoardSymbolUtil.BoardSymbolDictionary[symbolKey];

                if (objectType != null)
                {
                    if (objectType.DataType == GameScenes.Data.BoardObjectType.ObjectType.Cube)
                    {
                        try
                        {
                            CubeType type;

                            // A random cube draws from the weighted list. Any other cube name must
                            // equal a CubeType member name exactly, because Enum.Parse here is
                            // case-sensitive.
                            if (objectType.Name.ToLowerInvariant () == "randomcube")
                            {

                                int totalGenerateChance = generateList.Count;

                                int randomNumber = UnityEngine.Random.Range(0, totalGenerateChance);

                                if (randomNumber >= totalGenerateChance)
                                    randomNumber = totalGenerateChance - 1;

                                type = generateList[randomNumber];
                            }
                            else
                                type = (CubeType)Enum.Parse(typeof(CubeType), objectType.Name);

                            // The cube must be spawned before the cage step below, which reads the
                            // cube now on the tile's top layer.
                            CubeManager.inst.SpawnCubeInTile(type, normalBoardTile);

                            // Regrowth cages are also registered with RegrowCageManager, using
                            // that top-layer cube data.
                            if(type == CubeType.RegrowthCage)
                                RegrowCageManager.GetInstance().AddCage(normalBoardTile.GetCubeData(TileLayer.Top));
                        }
                        catch (System.ArgumentException)
                        {
                            // Enum.Parse throws ArgumentException for a name that is not a
                            // CubeType member; the error is logged and the loop moves on to the
                            // next component. The try also covers the spawn and cage calls, so an
                            // ArgumentException from them produces the same message.
                            Debug.LogError(objectType.Name + " is not a member of the enumeration.");
                        }
                    }
                    else if (objectType.DataType == GameScenes.Data.BoardObjectType.ObjectType.Portal)
                    {
                        // The full component, suffix included, is passed along with the name, so
                        // any value after the hyphen reaches the portal factory.
                        GameScenes.Data.GameObject.Portal.GenericPortal portalObject = GameObjectFactory.CreatePortalObjectFromName(objectType.Name, symbol);
                        // The portal takes the tile's position rather than one of its own.
                        portalObject.PositionInBoard = normalBoardTile.PositionInBoard;
                        normalBoardTile.PortalData = portalObject;
                        // Portals are sorted by runtime type: PortalIn goes to the in list and
                        // every other portal type goes to the out list.
                        if (portalObject is PortalIn)
                        {
                            PortalManager.AddPortalIn(portalObject);
                        }
                        else
                        {
                            PortalManager.AddPortalOut(portalObject);
                        }
                    }
                    else if (objectType.DataType == GameScenes.Data.BoardObjectType.ObjectType.Wall)
                    {
                        // Each wall name maps to a side, a number, a second number and a flag, all
                        // passed unchanged to WallManager.SpawnWallInGrid. A wall name missing
                        // from these cases spawns nothing.
                        switch (objectType.Name.ToLowerInvariant())
                        {
                            // Within each group, the left and right walls share one number and the
                            // upper and down walls share another.
                            case "wallleft1":
                                WallManager.SpawnWallInGrid(CubeManager.inst.SpawnWall, normalBoardTile.PositionInBoard, WallManager.WallSide.Left, 41, 0, false);
                                break;
                            case "wallright1":
                                WallManager.SpawnWallInGrid(CubeManager.inst.SpawnWall, normalBoardTile.PositionInBoard, WallManager.WallSide.Right, 41, 0, false);
                                break;
                            case "wallupper1":
                                WallManager.SpawnWallInGrid(CubeManager.inst.SpawnWall, normalBoardTile.PositionInBoard, WallManager.WallSide.Top, 40, 0, false);
                                break;
                            case "walldown1":
                                WallManager.SpawnWallInGrid(CubeManager.inst.SpawnWall, normalBoardTile.PositionInBoard, WallManager.WallSide.Buttom, 40, 0, false);
                                break;
                            case "wallleft2":
                                WallManager.SpawnWallInGrid(CubeManager.inst.SpawnWall, normalBoardTile.PositionInBoard, WallManager.WallSide.Left, 43, 0, false);
                                break;
                            case "wallright2":
                                WallManager.SpawnWallInGrid(CubeManager.inst.SpawnWall, normalBoardTile.PositionInBoard, WallManager.WallSide.Right, 43, 0, false);
                                break;
                            case "wallupper2":
                                WallManager.SpawnWallInGrid(CubeManager.inst.SpawnWall, normalBoardTile.PositionInBoard, WallManager.WallSide.Top, 42, 0, false);
                                break;
                            case "walldown2":
                                WallManager.SpawnWallInGrid(CubeManager.inst.SpawnWall, normalBoardTile.PositionInBoard, WallManager.WallSide.Buttom, 42, 0, false);
                                break;
                            case "indeswallleft":
                                WallManager.SpawnWallInGrid(CubeManager.inst.SpawnWall, normalBoardTile.PositionInBoard, WallManager.WallSide.Left, 46, 0, false);
                                break;
                            case "indeswallright":
                                WallManager.SpawnWallInGrid(CubeManager.inst.SpawnWall, normalBoardTile.PositionInBoard, WallManager.WallSide.Right, 46, 0, false);
                                break;
                            case "indeswallupper":
                                WallManager.SpawnWallInGrid(CubeManager.inst.SpawnWall, normalBoardTile.PositionInBoard, WallManager.WallSide.Top, 45, 0, false);
                                break;
                            case "indeswalldown":
                                WallManager.SpawnWallInGrid(CubeManager.inst.SpawnWall, normalBoardTile.PositionInBoard, WallManager.WallSide.Buttom, 45, 0, false);
                                break;
                            // The trap walls pass 1 as the second number. Each open and close pair
                            // differs only in the final flag: false for open and true for close.
                            case "trapwallleftopen":
                                WallManager.SpawnWallInGrid(CubeManager.inst.SpawnWall, normalBoardTile.PositionInBoard, WallManager.WallSide.Left, 48, 1, false);
                                break;
                            case "trapwallrightopen":
                                WallManager.SpawnWallInGrid(CubeManager.inst.SpawnWall, normalBoardTile.PositionInBoard, WallManager.WallSide.Right, 48, 1, false);
                                break;
                            case "trapwallupperopen":
                                WallManager.SpawnWallInGrid(CubeManager.inst.SpawnWall, normalBoardTile.PositionInBoard, WallManager.WallSide.Top, 47, 1, false);
                                break;
                            case "trapwalldownopen":
                                WallManager.SpawnWallInGrid(CubeManager.inst.SpawnWall, normalBoardTile.PositionInBoard, WallManager.WallSide.Buttom, 47, 1, false);
                                break;
                            case "trapwallleftclose":
                                WallManager.SpawnWallInGrid(CubeManager.inst.SpawnWall, normalBoardTile.PositionInBoard, WallManager.WallSide.Left, 48, 1, true);
                                break;
                            case "trapwallrightclose":
                                WallManager.SpawnWallInGrid(CubeManager.inst.SpawnWall, normalBoardTile.PositionInBoard, WallManager.WallSide.Right, 48, 1, true);
                                break;
                            case "trapwallupperclose":
                                WallManager.SpawnWallInGrid(CubeManager.inst.SpawnWall, normalBoardTile.PositionInBoard, WallManager.WallSide.Top, 47, 1, true);
                                break;
                            case "trapwalldownclose":
                                WallManager.SpawnWallInGrid(CubeManager.inst.SpawnWall, normalBoardTile.PositionInBoard, WallManager.WallSide.Buttom, 47, 1, true);
                                break;
                        }
                    }
                }
            }


            return normalBoardTile;
        }

        /// <summary>
        /// Mirrors the normal builder for an ObjectiveBoardTile, which is returned through the
        /// NormalBoardTile return type. Only cube and portal components are acted on; wall
        /// components are looked up and then skipped.
        /// </summary>
        private static GameScenes.Data.Board.NormalBoardTile GenerateObjecttiveTileComponent(string[] componentSymbol, int positionX, int positionY, List<BoardData.CubeChance> cubeChanceList)
        {
            ObjectiveBoardTile objectiveBoardTile = new ObjectiveBoardTile();
            objectiveBoardTile.PositionInBoard = new Vector2(positionX, positionY);

            List<CubeType> generateList = new List<CubeType>();
            foreach (var item in cubeChanceList)
                for (int i = 0; i < item.GenerateChance; i++)
                    generateList.Add((CubeType)item.Type);


            foreach (var symbol in componentSymbol)
            {
                string symbolKey;

                if (symbol.Contains("-"))
                {
                    symbolKey = symbol.Substring(0, symbol.IndexOf('-') + 1);
                }
                else
                {
                    symbolKey = symbol;
                }

                // As in the normal builder, every component must be a dictionary key or the lookup
                // throws.
                GameScenes.Data.BoardObjectType objectType = BoardSymbolUtil.BoardSymbolDictionary[symbolKey];

                if (objectType != null)
                {
                    if (objectType.DataType == GameScenes.Data.BoardObjectType.ObjectType.Cube)
                    {
                        try
                        {
                            CubeType type;

                            if (objectType.Name.ToLowerInvariant () == "randomcube")
                            {

                                int totalGenerateChance = generateList.Count;

                                int randomNumber = UnityEngine.Random.Range(0, totalGenerateChance);

                                if (randomNumber >= totalGenerateChance)
                                    randomNumber = totalGenerateChance - 1;

                                type = generateList[randomNumber];
                            }
                            else
                                type = (CubeType)Enum.Parse(typeof(CubeType), objectType.Name);

                            // Cubes are spawned into the objective tile itself, and regrowth cages
                            // read its top-layer cube afterwards.
                            CubeManager.inst.SpawnCubeInTile(type, objectiveBoardTile);

                            if(type == CubeType.RegrowthCage)
                                RegrowCageManager.GetInstance().AddCage(objectiveBoardTile.GetCubeData(TileLayer.Top));
                        }
                        catch (System.ArgumentException)
                        {
                            Debug.LogError(objectType.Name + " is not a member of the enumeration.");
                        }
                    }
                    else if (objectType.DataType == GameScenes.Data.BoardObjectType.ObjectType.Portal)
                    {
                        GameScenes.Data.GameObject.Portal.GenericPortal portalObject = GameObjectFactory.CreatePortalObjectFromName(objectType.Name, symbol);
                        portalObject.PositionInBoard = objectiveBoardTile.PositionInBoard;
                        objectiveBoardTile.PortalData = portalObject;
                        if (portalObject is PortalIn)
                        {
                            // Add In to List
                            PortalManager.AddPortalIn(portalObject);
                        }
                        else
                        {
                            // Add Out to List
                            PortalManager.AddPortalOut(portalObject);
                        }
                    }
                }
            }


            return objectiveBoardTile;
        }

        /// <summary>
        /// componentSymbol is not read; the tile carries only its position.
        /// </summary>
        private static GameScenes.Data.Board.EmptyBoardTile GenerateEmptyBoardTileComponent(string[] componentSymbol, int positionX, int positionY)
        {
            return new GameScenes.Data.Board.EmptyBoardTile() { PositionInBoard = new Vector2(positionX, positionY) };
        }

        /// <summary>
        /// Like the empty tile, this one carries only its position.
        /// </summary>
        private static GameScenes.Data.Board.EmptyBlockBoardTile GenerateEmptyBlockBoardTileComponent(string[] componentSymbol, int positionX, int positionY)
        {
            return new GameScenes.Data.Board.EmptyBlockBoardTile() { PositionInBoard = new Vector2(positionX, positionY) };
        }
        #endregion

    }
}
