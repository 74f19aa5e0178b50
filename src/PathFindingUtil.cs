using System.Collections.Generic;
using GameScenes;
using GameScenes.Data.Board;
using GameScenes.Utils.Board;
using GameScenes.Utils.Board.MoveRangeCalculation;
using UnityEngine;

/// <summary>
/// Routes for the held cube: when the finger jumps past the path's end, the shortest walk from the
/// path's last tile to where the finger is, one side-by-side step at a time, over tiles of the board's
/// current move range and never through a closed wall or back over the path.
/// </summary>
public static class PathFindingUtil
{
	/// <summary>
	/// The tiles after the path's last tile up to targetTile, in walking order; empty when there is
	/// no path yet or no way there.
	/// </summary>
	public static List<GenericBoardTileData> GetCalculateNewPath(List<GenericBoardTileData> pathList, GenericBoardTileData targetTile, BoardData boardData)
	{
		List<GenericBoardTileData> route = new List<GenericBoardTileData>();
		if (pathList == null || pathList.Count == 0 || targetTile == null || boardData == null)
			return route;
		GenericBoardTileData start = pathList[pathList.Count - 1];
		if (start == targetTile || MoveRangeCalculationUtil.IsObstacle(targetTile))
			return route;

		Dictionary<GenericBoardTileData, GenericBoardTileData> cameFrom = new Dictionary<GenericBoardTileData, GenericBoardTileData>();
		Queue<GenericBoardTileData> queue = new Queue<GenericBoardTileData>();
		cameFrom[start] = null;
		queue.Enqueue(start);
		while (queue.Count > 0)
		{
			GenericBoardTileData current = queue.Dequeue();
			if (current == targetTile)
				break;
			foreach (GenericBoardTileData next in neighbours(current, boardData))
			{
				if (cameFrom.ContainsKey(next) || pathList.Contains(next) || MoveRangeCalculationUtil.IsObstacle(next) || !GameSceneManager.CurrentBoardManager.CurrentMoveRange.IsTileExistinAvaliableMoveList(next))
					continue;
				if (MoveRangeCalculationUtil.IsBlockedByWall(current.PositionInBoard, next.PositionInBoard))
					continue;
				cameFrom[next] = current;
				queue.Enqueue(next);
			}
		}
		if (!cameFrom.ContainsKey(targetTile))
			return route;
		for (GenericBoardTileData tile = targetTile; tile != start; tile = cameFrom[tile])
			route.Insert(0, tile);
		return route;
	}

	/// <summary>
	/// The same, to the tile under the touch (a point in the world); empty when the touch is on no
	/// tile.
	/// </summary>
	public static List<GenericBoardTileData> GetCalculateNewPathFromInput(List<GenericBoardTileData> pathList, Vector2 touch, BoardData boardData)
	{
		if (boardData == null)
			return new List<GenericBoardTileData>();
		GenericBoardTileData touched = null;
		float nearest = float.MaxValue;
		foreach (List<GenericBoardTileData> row in boardData.TileList)
		{
			foreach (GenericBoardTileData tile in row)
			{
				if (tile.TileSceneObject == null)
					continue;
				Vector3 position = tile.TileSceneObject.position;
				// Cells lie a tile apart in their parent's space.
				Vector3 scale = tile.TileSceneObject.parent != null ? tile.TileSceneObject.parent.lossyScale : Vector3.one;
				float halfWidth = GenericBoardTileData.TILE_WIDTH / 2f * scale.x;
				float halfHeight = GenericBoardTileData.TILE_HEIGHT / 2f * scale.y;
				if (Mathf.Abs(touch.x - position.x) > halfWidth || Mathf.Abs(touch.y - position.y) > halfHeight)
					continue;
				float distance = (new Vector2(position.x, position.y) - touch).sqrMagnitude;
				if (distance < nearest)
				{
					nearest = distance;
					touched = tile;
				}
			}
		}
		return GetCalculateNewPath(pathList, touched, boardData);
	}

	/// <summary>
	/// The way a cube faces when it steps from checkTile to targetTile: along the row, or else
	/// up or down (rows count downward).
	/// </summary>
	public static BaseCube.ObjectDirection GetSingleDirectionFromCheckTileToTargetTile(GenericBoardTileData checkTile, GenericBoardTileData targetTile)
	{
		Vector2 delta = targetTile.PositionInBoard - checkTile.PositionInBoard;
		if (Mathf.Abs(delta.x) >= Mathf.Abs(delta.y) && delta.x != 0)
			return delta.x > 0 ? BaseCube.ObjectDirection.Right : BaseCube.ObjectDirection.Left;
		return delta.y > 0 ? BaseCube.ObjectDirection.Down : BaseCube.ObjectDirection.Up;
	}

	/// <summary>
	/// Every way the target lies from the start: none, one, or a horizontal and a vertical one.
	/// </summary>
	public static List<MoveDirection> GetDirectionsFromPosition(Vector2 startPositionInBoard, Vector2 targetPositionInBoard)
	{
		List<MoveDirection> directions = new List<MoveDirection>();
		if (targetPositionInBoard.x > startPositionInBoard.x)
			directions.Add(MoveDirection.Right);
		else if (targetPositionInBoard.x < startPositionInBoard.x)
			directions.Add(MoveDirection.Left);
		if (targetPositionInBoard.y > startPositionInBoard.y)
			directions.Add(MoveDirection.Down);
		else if (targetPositionInBoard.y < startPositionInBoard.y)
			directions.Add(MoveDirection.Up);
		return directions;
	}

	private static List<GenericBoardTileData> neighbours(GenericBoardTileData tile, BoardData boardData)
	{
		List<GenericBoardTileData> result = new List<GenericBoardTileData>();
		int x = (int)tile.PositionInBoard.x;
		int y = (int)tile.PositionInBoard.y;
		int[,] sides = new int[,] { { -1, 0 }, { 1, 0 }, { 0, -1 }, { 0, 1 } };
		for (int i = 0; i < 4; i++)
		{
			int nx = x + sides[i, 0];
			int ny = y + sides[i, 1];
			if (ny < 0 || ny >= boardData.TileList.Count || nx < 0 || nx >= boardData.TileList[ny].Count)
				continue;
			result.Add(boardData.TileList[ny][nx]);
		}
		return result;
	}
}
