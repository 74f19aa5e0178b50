using System.Collections.Generic;
using System.Text;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Utils.Board;
using UnityEngine;

namespace GameScenes.Data.Board.Interface
{
    /// <summary>
    /// A rectangle of tiles, column X from the left and row Y from the top, each holding the game's
    /// data. Cubes fall toward larger Y. The board knows nothing of cubes itself: every question
    /// about a tile goes through the callbacks the caller passes.
    /// </summary>
    public class GameBoard<T>
    {
        public delegate T TileUserDataCallback(uint x, uint y);
        public delegate string PrintTileCallback(GameTile<T> tile);
        public delegate int TileTypeCallback(GameTile<T> tile);
        public delegate bool TileCheckCallback(GameTile<T> tile);
        public delegate void MatchCallback(GameTile<T> startTile, int matchCount, int xDir, int yDir);
        public delegate void FillTilesCallback(List<GameTile<T>> tiles);
        public delegate bool MoveTileCallback(GameTile<T> tile, bool portalWarp);
        public delegate TileFeature TileFeatureCallback(GameTile<T> tile);

        private const int MIN_MATCH = 3;

        private GameTile<T>[,] tiles = new GameTile<T>[0, 0];
        private uint width;
        private uint height;

        /// <summary>
        /// width is the number of columns, height the number of rows.
        /// </summary>
        public void CreateSquareBoard(uint width, uint height)
        {
            this.width = width;
            this.height = height;
            tiles = new GameTile<T>[width, height];
            for (uint y = 0; y < height; y++)
                for (uint x = 0; x < width; x++)
                    tiles[x, y] = new GameTile<T>(x, y);
        }

        public void SetTilesUserData(TileUserDataCallback getUserData)
        {
            foreach (GameTile<T> tile in AllTilesByRow())
                tile.UserData = getUserData(tile.X, tile.Y);
        }

        public void LogBoardData(PrintTileCallback printTile)
        {
            StringBuilder text = new StringBuilder();
            for (uint y = 0; y < height; y++)
            {
                for (uint x = 0; x < width; x++)
                {
                    if (x > 0)
                        text.Append(' ');
                    text.Append(printTile(tiles[x, y]));
                }
                text.Append('\n');
            }
            Debug.Log(text.ToString());
        }

        #region Iteration

        public IEnumerable<GameTile<T>> AllTilesByRow()
        {
            for (uint y = 0; y < height; y++)
                for (uint x = 0; x < width; x++)
                    yield return tiles[x, y];
        }

        public IEnumerable<GameTile<T>> AllTilesByRowFromBottom()
        {
            for (int y = (int)height - 1; y >= 0; y--)
                for (uint x = 0; x < width; x++)
                    yield return tiles[x, y];
        }

        public IEnumerable<GameTile<T>> AllTilesByColumn()
        {
            for (uint x = 0; x < width; x++)
                for (uint y = 0; y < height; y++)
                    yield return tiles[x, y];
        }

        public IEnumerable<GameTile<T>> AllTilesByColumnFromBottom()
        {
            for (uint x = 0; x < width; x++)
                for (int y = (int)height - 1; y >= 0; y--)
                    yield return tiles[x, y];
        }

        /// <summary>
        /// The four tiles sharing a side with (x, y): above, below, left, right; those off the
        /// board are left out.
        /// </summary>
        public List<GameTile<T>> AdjacentTiles(int x, int y)
        {
            List<GameTile<T>> result = new List<GameTile<T>>();
            addTile(result, x, y - 1);
            addTile(result, x, y + 1);
            addTile(result, x - 1, y);
            addTile(result, x + 1, y);
            return result;
        }

        /// <summary>
        /// The eight tiles around (x, y), row by row.
        /// </summary>
        public List<GameTile<T>> SurroundingTiles(int x, int y)
        {
            List<GameTile<T>> result = new List<GameTile<T>>();
            for (int dy = -1; dy <= 1; dy++)
                for (int dx = -1; dx <= 1; dx++)
                    if (dx != 0 || dy != 0)
                        addTile(result, x + dx, y + dy);
            return result;
        }

        // The four lines below start next to (x, y) and go outward to the edge.
        public List<GameTile<T>> TilesToRight(int x, int y)
        {
            return tilesInLine(x, y, 1, 0);
        }

        public List<GameTile<T>> TilesToLeft(int x, int y)
        {
            return tilesInLine(x, y, -1, 0);
        }

        public List<GameTile<T>> TilesAbove(int x, int y)
        {
            return tilesInLine(x, y, 0, -1);
        }

        public List<GameTile<T>> TilesBelow(int x, int y)
        {
            return tilesInLine(x, y, 0, 1);
        }

        private List<GameTile<T>> tilesInLine(int x, int y, int xDir, int yDir)
        {
            List<GameTile<T>> result = new List<GameTile<T>>();
            for (int cx = x + xDir, cy = y + yDir; isOnBoard(cx, cy); cx += xDir, cy += yDir)
                result.Add(tiles[cx, cy]);
            return result;
        }

        private bool isOnBoard(int x, int y)
        {
            return x >= 0 && y >= 0 && x < width && y < height;
        }

        private void addTile(List<GameTile<T>> list, int x, int y)
        {
            if (isOnBoard(x, y))
                list.Add(tiles[x, y]);
        }

        #endregion

        #region Matches

        /// <summary>
        /// Reports each run of MIN_MATCH or more tiles of one type along a row, from its leftmost
        /// tile, with direction (1, 0). A tile takes part only if it can hold a cube, is not empty
        /// and is combinable; any other tile ends the run.
        /// </summary>
        public void CalculateHorizontalMatches(TileTypeCallback getType, TileCheckCallback canHold, TileCheckCallback isEmpty, TileCheckCallback isCombinable, MatchCallback onMatch)
        {
            for (uint y = 0; y < height; y++)
                findRuns(0, (int)y, 1, 0, (int)width, getType, canHold, isEmpty, isCombinable, onMatch);
        }

        /// <summary>
        /// As the horizontal pass, down each column from its top tile, with direction (0, 1).
        /// </summary>
        public void CalculateVerticalMatches(TileTypeCallback getType, TileCheckCallback canHold, TileCheckCallback isEmpty, TileCheckCallback isCombinable, MatchCallback onMatch)
        {
            for (uint x = 0; x < width; x++)
                findRuns((int)x, 0, 0, 1, (int)height, getType, canHold, isEmpty, isCombinable, onMatch);
        }

        private void findRuns(int startX, int startY, int xDir, int yDir, int length, TileTypeCallback getType, TileCheckCallback canHold, TileCheckCallback isEmpty, TileCheckCallback isCombinable, MatchCallback onMatch)
        {
            GameTile<T> runStart = null;
            int runType = 0;
            int runCount = 0;
            for (int i = 0; i < length; i++)
            {
                GameTile<T> tile = tiles[startX + i * xDir, startY + i * yDir];
                bool matchable = canHold(tile) && !isEmpty(tile) && isCombinable(tile);
                // The type is asked only of tiles that hold a cube.
                int type = matchable ? getType(tile) : 0;
                if (matchable && runStart != null && type == runType)
                {
                    runCount++;
                    continue;
                }
                if (runCount >= MIN_MATCH)
                    onMatch(runStart, runCount, xDir, yDir);
                runStart = matchable ? tile : null;
                runType = type;
                runCount = matchable ? 1 : 0;
            }
            if (runCount >= MIN_MATCH)
                onMatch(runStart, runCount, xDir, yDir);
        }

        #endregion

        #region Refill, fall and slide

        /// <summary>
        /// For each column, hands fillTiles the empty tiles that new cubes can reach from the top
        /// edge, top first: tiles that let cubes through are skipped, and the first tile that is
        /// blocked, full, walled on top or fed by a portal ends the column.
        /// </summary>
        public void FillBoardWithNewCubes(FillTilesCallback fillTiles, TileCheckCallback canHold, TileCheckCallback isEmpty, TileCheckCallback isBlocked, TileCheckCallback isPassThrough, TileFeatureCallback getFeature)
        {
            for (uint x = 0; x < width; x++)
            {
                List<GameTile<T>> column = new List<GameTile<T>>();
                for (uint y = 0; y < height; y++)
                {
                    GameTile<T> tile = tiles[x, y];
                    if (isPassThrough(tile))
                        continue;
                    TileFeature feature = getFeature(tile);
                    if (isBlocked(tile) || !canHold(tile) || !isEmpty(tile) || has(feature, TileFeature.WallTop) || has(feature, TileFeature.PortalOut))
                        break;
                    column.Add(tile);
                    if (has(feature, TileFeature.WallBottom) || has(feature, TileFeature.PortalIn))
                        break;
                }
                if (column.Count > 0)
                    fillTiles(column);
            }
        }

        /// <summary>
        /// Moves every movable cube straight down as far as it can go, lowest cubes first so those
        /// above follow in the same pass. A cube in a portal-in tile is warped instead
        /// (moveTile(tile, true)). The target is set on the tile before moveTile(tile, false).
        /// Returns how many moves moveTile accepted.
        /// </summary>
        public int CalculateCubesFall(TileCheckCallback isBlocked, TileCheckCallback isMovable, TileCheckCallback isEmpty, TileCheckCallback isPassThrough, MoveTileCallback moveTile, TileFeatureCallback getFeature)
        {
            int moved = 0;
            foreach (GameTile<T> tile in AllTilesByRowFromBottom())
            {
                if (isPassThrough(tile) || !isMovable(tile))
                    continue;
                TileFeature feature = getFeature(tile);
                if (has(feature, TileFeature.Cage))
                    continue;
                if (has(feature, TileFeature.PortalIn))
                {
                    if (moveTile(tile, true))
                        moved++;
                    continue;
                }
                GameTile<T> target = null;
                TileFeature current = feature;
                for (int y = (int)tile.Y + 1; y < height && !has(current, TileFeature.WallBottom); y++)
                {
                    GameTile<T> next = tiles[tile.X, y];
                    if (isPassThrough(next))
                        continue;
                    TileFeature nextFeature = getFeature(next);
                    if (has(nextFeature, TileFeature.WallTop) || isBlocked(next) || !isEmpty(next))
                        break;
                    target = next;
                    // A cube that reaches a portal stops there to be warped.
                    if (has(nextFeature, TileFeature.PortalIn))
                        break;
                    current = nextFeature;
                }
                if (target != null && moveTo(tile, target, moveTile))
                    moved++;
            }
            return moved;
        }

        /// <summary>
        /// Slides cubes one step diagonally down, left side first, into empty tiles that nothing
        /// can fill from above (the tile over them is blocked or walled off). A cube does not slide
        /// through a wall on the side it leaves by or onto a tile walled on top.
        /// </summary>
        public int CalculateCubesSlide(TileCheckCallback isBlocked, TileCheckCallback isMovable, TileCheckCallback isEmpty, TileCheckCallback isPassThrough, MoveTileCallback moveTile, TileFeatureCallback getFeature)
        {
            int moved = 0;
            foreach (GameTile<T> tile in AllTilesByRowFromBottom())
            {
                if (isPassThrough(tile) || !isMovable(tile))
                    continue;
                TileFeature feature = getFeature(tile);
                if (has(feature, TileFeature.Cage) || has(feature, TileFeature.PortalIn))
                    continue;
                GameTile<T> target = findSlideTarget(tile, -1, TileFeature.WallLeft, isBlocked, isEmpty, isPassThrough, getFeature, feature);
                if (target == null)
                    target = findSlideTarget(tile, 1, TileFeature.WallRight, isBlocked, isEmpty, isPassThrough, getFeature, feature);
                if (target != null && moveTo(tile, target, moveTile))
                    moved++;
            }
            return moved;
        }

        private GameTile<T> findSlideTarget(GameTile<T> tile, int xDir, TileFeature sideWall, TileCheckCallback isBlocked, TileCheckCallback isEmpty, TileCheckCallback isPassThrough, TileFeatureCallback getFeature, TileFeature feature)
        {
            int x = (int)tile.X + xDir;
            int y = (int)tile.Y + 1;
            if (!isOnBoard(x, y) || has(feature, sideWall))
                return null;
            GameTile<T> target = tiles[x, y];
            if (isPassThrough(target) || !isEmpty(target) || isBlocked(target) || has(getFeature(target), TileFeature.WallTop))
                return null;
            // Look up the target's column for what would feed it: the board's top edge or a movable
            // cube means it will be filled straight down.
            for (int cy = y - 1; cy >= 0; cy--)
            {
                GameTile<T> above = tiles[x, cy];
                if (isPassThrough(above))
                    continue;
                TileFeature aboveFeature = getFeature(above);
                if (isBlocked(above) || has(aboveFeature, TileFeature.WallBottom) || has(aboveFeature, TileFeature.Cage))
                    return target;
                if (!isEmpty(above) || has(aboveFeature, TileFeature.PortalOut))
                    return null;
                if (has(aboveFeature, TileFeature.WallTop))
                    return target;
            }
            return null;
        }

        private bool moveTo(GameTile<T> tile, GameTile<T> target, MoveTileCallback moveTile)
        {
            tile.TargetX = target.X;
            tile.TargetY = target.Y;
            return moveTile(tile, false);
        }

        private static bool has(TileFeature feature, TileFeature flag)
        {
            return (feature & flag) != 0;
        }

        #endregion
    }
}
