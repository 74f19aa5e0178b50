/*
 * Works out which tiles a tile bomb blasts and in what order, and records them as IBombSequence
 * data that the rest of BoardManager plays back. CheckTileBombSequence chooses a pattern from the
 * bomb type (surround, horizontal, vertical, super, cross). It calls ExplodeTile on each candidate
 * tile to collect the tiles hit and to learn whether a line blast may continue. It then fills the
 * sequence's TileList, TileRaduisList and WallList side by side, using null entries as timing
 * gaps. AllBlastListForCheck and TempBombSequencePool are shared state across chained bombs, and
 * ResetPathTileList and ResetChangingCube clear both.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using GameScenes.Data.Board;
using PathologicalGames;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Data.Board.Interface;
namespace GameScenes.Utils.Board {
	public partial class BoardManager : MonoBehaviour
	{
		/// <summary>
		/// Appends the tile at (x,y) to explodedTiles when it should be hit, and returns whether a
		/// line blast may go on past it. Tiles that are not NormalBoardTile, and tiles already
		/// blasted, are not collected but still return true, so a line passes over them. With an
		/// empty Mid layer the tile is collected for a blast-destroyable Bottom cube, a tile bomb,
		/// or surrounding walls, and the blast always continues. With a Mid cube, the cube's config
		/// decides both whether the tile is collected and whether the blast stops.
		/// </summary>
		bool ExplodeTile(int x,int y,List<GenericBoardTileData> explodedTiles){
			var tile = boardData.TileList[y][x];
			if(!(tile is NormalBoardTile)){
				return true;
			}
			if(AllBlastListForCheck.Contains(tile)){
				return true;
			}
			if(tile.GetCubeData(TileLayer.Mid)==null){
				if(tile.GetCubeData(TileLayer.Bottom)!=null){
					var cubeConfig=CubeManager.inst.cubeConfigList[tile.GetCubeData(TileLayer.Bottom).Type];
					if(cubeConfig.IsDesBlast&&!AllBlastListForCheck.Contains(tile)){
						explodedTiles.Add(tile);
					}
				} else if (tile.GetCubeData(TileLayer.TileBomb)!=null) {
					if(!AllBlastListForCheck.Contains(tile)){
						explodedTiles.Add(tile);
					}
				} else if(WallManager.CountSurroundWallsAtBoardPosition(tile.PositionInBoard)>0) {//เพิ่มเช็คว่า ตรงนี้มี wall ล้อมรอบอยู่
				    if(!AllBlastListForCheck.Contains(tile)){
                        explodedTiles.Add(tile);
                    }
				}
			}else {
				var cube=tile.GetCubeData(TileLayer.Mid);
				var cubeType=cube.Type;
				// A Possessed cube is judged by the GhostBlocker config, whatever its own type.
				if(cube.Status==GenericCube.CubeStatus.Possessed){
					cubeType=CubeType.GhostBlocker;
				}
				var cubeConfig=CubeManager.inst.cubeConfigList[cubeType];
				if(cubeConfig.IsDesBlast&&!AllBlastListForCheck.Contains(tile)){
					explodedTiles.Add(tile);
					// If the config is both IsDesBlast and IsBlockBlast, the tile is hit and the
					// line stops after it. If it is IsDesBlast only, the function returns true and
					// the line keeps going.
					return (!cubeConfig.IsBlockBlast);
				}else if(cubeConfig.IsBlockBlast){
					// A cube that blocks the blast but is not destroyed is still added, so the
					// sequence includes the stopping tile, and the scan ends here.
					explodedTiles.Add(tile);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Builds the blast sequence for the bomb on tile's TileBomb layer, which must not be null
		/// because its Type is read straight away. currentCubeType is a cube type as an int, or -1,
		/// and only the SuperTileBomb branch uses it. currentCombine lists the matched lines, and
		/// the super bomb leaves those tiles out.
		/// </summary>
		void CheckTileBombSequence (NormalBoardTile tile,int currentCubeType,List<CombinationData> currentCombine)
		{
			//check tileBomb
			var tileBomb = tile.GetCubeData (TileLayer.TileBomb);
			IBombSequence currentBombSequence=null;
			// A surround bomb tests each surrounding tile once. ExplodeTile's return value is
			// ignored because there is no line to cut short.
			if (tileBomb.Type == CubeType.SurroundTileBomb||tileBomb.Type == CubeType.SurroundTileBombChild) {
				currentBombSequence=new BombSequenceData();
				currentBombSequence.BombStep = 9;//sequence for blast bomb
				currentBombSequence.OriginateTile=tile;
				currentBombSequence.Type=tileBomb.Type;
				currentBombSequence.IsDelayForOriginalTile=true;
				// The origin is marked before scanning, so chained blasts started from this
				// sequence skip this tile in ExplodeTile and do not collect it again.
				AllBlastListForCheck.Add(tile);
				var explodingTileList=new List<GenericBoardTileData>();
				var x=(int)tile.PositionInBoard.x;
                var y=(int)tile.PositionInBoard.y;
				foreach(var surTile in gameBoard.SurroundingTiles(x,y)){
					ExplodeTile((int)surTile.X,(int)surTile.Y,explodingTileList);
				}
				foreach(var exList in explodingTileList){
					currentBombSequence.TileList.Add (exList);
					currentBombSequence.TileRaduisList.Add(GetRadianceBlast((NormalBoardTile)exList));
					// Each tile entry carries the walls lying between that tile and the origin, at
					// the same index as the tile.
					currentBombSequence.WallList.Add(WallManager.GetWallFromStartPositionTowardEndPosition(exList.PositionInBoard,tile.PositionInBoard).ToList());
				}
				//check wall in surround
				var surroundWalls=WallManager.GetSurroundWallsAtBoardPosition(tile.PositionInBoard);
				// Walls around the origin that no tile entry already carries are added as their
				// own entry, with a null tile and radius, so they are still hit.
				foreach(var item in surroundWalls){
					var isWallExist=false;
					foreach(var cItem in currentBombSequence.WallList){
						if(cItem!=null&&cItem.Contains(item)){
							isWallExist=true;
						}
					}
					if(!isWallExist){
						currentBombSequence.TileList.Add (null);//add tile null for some delay sequence
						currentBombSequence.TileRaduisList.Add(null);
						currentBombSequence.WallList.Add(new List<GenericWall>{item});
					}
				}
				if(tileBomb.Type == CubeType.SurroundTileBombChild){
					//add some sequence
					for(int i=0;i<currentBombSequence.BombStep*6;i++){
						currentBombSequence.TileList.Insert (0, null);
						currentBombSequence.TileRaduisList.Insert(0,null);
						currentBombSequence.WallList.Insert(0,null);
					}
				}
				checkForTileBombChains(tile,currentBombSequence,currentCombine);
			}else if (tileBomb.Type == CubeType.HorizontalTilebomb) {
				currentBombSequence=new BombSequenceData();
				currentBombSequence.BombStep = 2;
				currentBombSequence.OriginateTile=tile;
				currentBombSequence.WallAtOriginalTile.Add(WallManager.GetWallAtDirection(currentBombSequence.OriginateTile.PositionInBoard,WallManager.DirectionFromBoardPosition.Left));
				currentBombSequence.WallAtOriginalTile.Add(WallManager.GetWallAtDirection(currentBombSequence.OriginateTile.PositionInBoard,WallManager.DirectionFromBoardPosition.Right));
				currentBombSequence.Type=tileBomb.Type;
				var explodingTileList=new List<GenericBoardTileData>();
				var explodingTileList2=new List<GenericBoardTileData>();
				AllBlastListForCheck.Add(tile);
				var x=(int)tile.PositionInBoard.x;
                var y=(int)tile.PositionInBoard.y;
				foreach(var tileAtRight in gameBoard.TilesToRight(x,y)){
					if(!ExplodeTile((int)tileAtRight.X,(int)tileAtRight.Y,explodingTileList)){
						break;
					}
				}
				foreach(var tileAtLeft in gameBoard.TilesToLeft(x,y)){
					if(!ExplodeTile((int)tileAtLeft.X,(int)tileAtLeft.Y,explodingTileList2)){
						break;
					}
				}
				// The loop below runs as far as the longer side reaches.
				var length=0;
				if(explodingTileList2.Count>explodingTileList.Count){
					length=explodingTileList2.Count;
				}else{
					length=explodingTileList.Count;
				}
				// Entries are interleaved per distance, left then right, so both sides advance
				// together, and a side that has run out gets null entries. Example: with 1 tile on
				// the left and 3 on the right, the order is L0,R0,null,R1,null,R2, giving 6
				// entries.
				for(var index=0;index<length;index++){
					if(index<explodingTileList2.Count){
						currentBombSequence.TileList.Add (explodingTileList2[index]);//add left
						currentBombSequence.TileRaduisList.Add(GetRadianceBlast((NormalBoardTile)explodingTileList2[index]));
						var pos=explodingTileList2[index].PositionInBoard;
						var wallToAdd=new List<GenericWall>();
						wallToAdd.Add(WallManager.GetWallAtDirection(pos,WallManager.DirectionFromBoardPosition.Right));
						wallToAdd.Add(WallManager.GetWallAtDirection(pos,WallManager.DirectionFromBoardPosition.Left));
						currentBombSequence.CheckWallExistenseAndAddWallToList(wallToAdd);
					} else {
						currentBombSequence.TileList.Add (null);//add tile null for some delay sequence
						currentBombSequence.TileRaduisList.Add(null);
						currentBombSequence.WallList.Add(null);
					}
					if(index<explodingTileList.Count){
						currentBombSequence.TileList.Add (explodingTileList[index]);//add right
						currentBombSequence.TileRaduisList.Add(GetRadianceBlast((NormalBoardTile)explodingTileList[index]));
						var pos=explodingTileList[index].PositionInBoard;
						var wallToAdd=new List<GenericWall>();
						wallToAdd.Add(WallManager.GetWallAtDirection(pos,WallManager.DirectionFromBoardPosition.Left));
						wallToAdd.Add(WallManager.GetWallAtDirection(pos,WallManager.DirectionFromBoardPosition.Right));
						currentBombSequence.CheckWallExistenseAndAddWallToList(wallToAdd);
						
					} else {
						currentBombSequence.TileList.Add (null);//add tile null for some delay sequence
						currentBombSequence.TileRaduisList.Add(null);
						currentBombSequence.WallList.Add(null);
					}
				}
				checkForTileBombChains(tile,currentBombSequence,currentCombine);
			} else if (tileBomb.Type == CubeType.VerticalTilebomb) {
				currentBombSequence=new BombSequenceData();
				currentBombSequence.BombStep = 2;
				currentBombSequence.OriginateTile=tile;
				currentBombSequence.WallAtOriginalTile.Add(WallManager.GetWallAtDirection(currentBombSequence.OriginateTile.PositionInBoard,WallManager.DirectionFromBoardPosition.Buttom));
				currentBombSequence.WallAtOriginalTile.Add(WallManager.GetWallAtDirection(currentBombSequence.OriginateTile.PositionInBoard,WallManager.DirectionFromBoardPosition.Top));
				currentBombSequence.Type=tileBomb.Type;
				var explodingTileList=new List<GenericBoardTileData>();
				var explodingTileList2=new List<GenericBoardTileData>();
				AllBlastListForCheck.Add(tile);
				var x=(int)tile.PositionInBoard.x;
                var y=(int)tile.PositionInBoard.y;
				foreach(var tileAtBelow in gameBoard.TilesBelow(x,y)){
					if(!ExplodeTile((int)tileAtBelow.X,(int)tileAtBelow.Y,explodingTileList2)){
						break;
					}
				}
				foreach(var tileAtAbove in gameBoard.TilesAbove(x,y)){
					if(!ExplodeTile((int)tileAtAbove.X,(int)tileAtAbove.Y,explodingTileList)){
						break;
					}
				}
				// The loop below runs as far as the longer side reaches.
				var length=0;
				if(explodingTileList.Count>explodingTileList2.Count){
					length=explodingTileList.Count;
				}else{
					length=explodingTileList2.Count;
				}
				for(var index=0;index<length;index++){
					if(index<explodingTileList.Count){//ตามลำดับการระเบิด
						currentBombSequence.TileList.Add (explodingTileList[index]);
						currentBombSequence.TileRaduisList.Add(GetRadianceBlast((NormalBoardTile)explodingTileList[index]));//จะเอาเนื้อที่่รัศมีการระเบิดของแต่ละช่อง ที่มี Property การกระจายของ cube w/e แต่ละ cube เก็บไว้
						var pos=explodingTileList[index].PositionInBoard;
						var wallToAdd=new List<GenericWall>();
						wallToAdd.Add(WallManager.GetWallAtDirection(pos,WallManager.DirectionFromBoardPosition.Buttom));
						wallToAdd.Add(WallManager.GetWallAtDirection(pos,WallManager.DirectionFromBoardPosition.Top));
						currentBombSequence.CheckWallExistenseAndAddWallToList(wallToAdd);
					} else {
						currentBombSequence.TileList.Add (null);//add tile null for some delay sequence
						currentBombSequence.TileRaduisList.Add(null);
						currentBombSequence.WallList.Add(null);
					}
					if(index<explodingTileList2.Count){
						currentBombSequence.TileList.Add (explodingTileList2[index]);
						currentBombSequence.TileRaduisList.Add(GetRadianceBlast((NormalBoardTile)explodingTileList2[index]));
						var pos=explodingTileList2[index].PositionInBoard;
						var wallToAdd=new List<GenericWall>();
						wallToAdd.Add(WallManager.GetWallAtDirection(pos,WallManager.DirectionFromBoardPosition.Top));
						wallToAdd.Add(WallManager.GetWallAtDirection(pos,WallManager.DirectionFromBoardPosition.Buttom));
						currentBombSequence.CheckWallExistenseAndAddWallToList(wallToAdd);
						
					} else {
						currentBombSequence.TileList.Add (null);//add tile null for some delay sequence
						currentBombSequence.TileRaduisList.Add(null);
						currentBombSequence.WallList.Add(null);
					}
				}
				checkForTileBombChains(tile,currentBombSequence,currentCombine);
			} else if (tileBomb.Type == CubeType.SuperTileBomb) {
				// When no cube type is passed in (-1), the type is taken from the cells around the
				// bomb. If that still gives -1, nothing is collected, and this sequence is neither
				// pooled nor chained.
				var centerType = (currentCubeType == -1) ? GetSurroundCubeType(tile.PositionInBoard) : currentCubeType;

				// BombNoneSequenceData is used here with step 8, and the origin tile is delayed.
				currentBombSequence=new BombNoneSequenceData();
				currentBombSequence.BombStep = 8;
				currentBombSequence.OriginateTile=tile;
				currentBombSequence.Type=tileBomb.Type;
				currentBombSequence.IsDelayForOriginalTile=true;
				AllBlastListForCheck.Add(tile);
				var explodingTileList=new List<GenericBoardTileData>();
				if(centerType!=-1){
					// Tiles are matched on the bomb tile's own Mid cube type, or on centerType when
					// nothing stands on the bomb. Time bombs on both sides are compared by their
					// normal cube type.
					var cubeType=tile.GetCubeData(TileLayer.Mid)!=null?tile.GetCubeData(TileLayer.Mid).Type:(CubeType)centerType;
					if (CubeManager.IsTimeBomb (cubeType)) {
						cubeType=CubeManager.ConvertTimeBombTypeToNormalCubeType (cubeType);
					}
					// Each normal tile whose Mid cube matches the chosen type is passed to
					// ExplodeTile, with time bombs compared by their normal type. The return value
					// is ignored because the board is scanned rather than a line.
					foreach (var tileByColumn in gameBoard.AllTilesByRow()) {
						var currentTileData=tileByColumn.UserData;

						if(!(currentTileData is NormalBoardTile)||currentTileData.GetCubeData(TileLayer.Mid)==null){
							continue;
						}
						var otherCubeType=currentTileData.GetCubeData(TileLayer.Mid).Type;
						if(CubeManager.IsTimeBomb (otherCubeType)){
							otherCubeType=CubeManager.ConvertTimeBombTypeToNormalCubeType (otherCubeType);
						}
						if (otherCubeType!=cubeType) {
							continue;
						}
						ExplodeTile ((int)tileByColumn.X, (int)tileByColumn.Y, explodingTileList);
					}
					
					// Expands each combination into its cell positions. A combination starting at
					// (2,5) with xDir 1, yDir 0 and count 3 gives (2,5), (3,5) and (4,5).
					var tileToExplodeWithCombOrigin = new List<Vector2>();
					if(currentCombine!=null){
						foreach(var item in currentCombine){
							var counter=0;
							var cX=item.x;
							var cY=item.y;
							while(counter<item.count){
								var pos = new Vector2(cX, cY);
								tileToExplodeWithCombOrigin.Add (pos);
								counter+=1;
								cX+=item.xDir;
								cY+=item.yDir;
							}
						}
					}
					var tileWithTileBombUnjoinCombOrigin = new List<GenericBoardTileData>();
					//for each tile in comb to check tile with Tile Bomb
					foreach (var explodingTile in explodingTileList) {
						// Matched tiles that are already part of a combination are left out of
						// this sequence. WallList gets a null for each entry so that the three
						// lists keep the same length.
						if(!tileToExplodeWithCombOrigin.Exists(c=>c.x==explodingTile.PositionInBoard.x&&c.y==explodingTile.PositionInBoard.y)){
							currentBombSequence.TileList.Add (explodingTile);
							tileWithTileBombUnjoinCombOrigin.Add(explodingTile);
							currentBombSequence.TileRaduisList.Add(GetRadianceBlast((NormalBoardTile)explodingTile));
							currentBombSequence.WallList.Add(null);
						}
					}
					// Chaining runs before the child bombs below are created, so other tile bombs
					// hit by this sequence are handled first.
					checkForTileBombChains(tile,currentBombSequence,currentCombine);
					
					// Each tile this sequence hits is copied into a new NormalBoardTile that
					// shares its Mid cube and carries a SurroundTileBombChild bomb. The copy is
					// then run through CheckTileBombSequence, so every matched tile gets its own
					// delayed surround blast. The real board tile's TileBomb layer is not changed
					// here.
					foreach(var item in tileWithTileBombUnjoinCombOrigin){
						var newTileData=new NormalBoardTile();
						newTileData.PositionInBoard=item.PositionInBoard;
						newTileData.TileSceneObject=item.TileSceneObject;
						newTileData.SetCubeData(TileLayer.Mid,item.GetCubeData(TileLayer.Mid));
						newTileData.SetCubeData(TileLayer.TileBomb,new GenericCube{Type=CubeType.SurroundTileBombChild});
						CheckTileBombSequence(newTileData,(int)cubeType,null);
					}
				}
			} else if (tileBomb.Type == CubeType.CrossTilebomb) {
				// A cross bomb scans right, left, below and above from the origin.
				// explodingTileList3 holds the tiles above and explodingTileList4 the tiles below.
				// Its origin walls are all the walls around the origin.
				currentBombSequence=new BombSequenceData();
				currentBombSequence.BombStep = 4;
				currentBombSequence.OriginateTile=tile;
				currentBombSequence.WallAtOriginalTile.AddRange(WallManager.GetSurroundWallsAtBoardPosition(currentBombSequence.OriginateTile.PositionInBoard));
				currentBombSequence.Type=tileBomb.Type;
				var explodingTileList=new List<GenericBoardTileData>();
				var explodingTileList2=new List<GenericBoardTileData>();
				var explodingTileList3=new List<GenericBoardTileData>();
				var explodingTileList4=new List<GenericBoardTileData>();
				AllBlastListForCheck.Add(tile);
				var x=(int)tile.PositionInBoard.x;
				var y=(int)tile.PositionInBoard.y;

				foreach(var tileAtRight in gameBoard.TilesToRight(x,y)){
					if(!ExplodeTile((int)tileAtRight.X,(int)tileAtRight.Y,explodingTileList)){
						break;
					}
				}
				foreach(var tileAtLeft in gameBoard.TilesToLeft(x,y)){
					if(!ExplodeTile((int)tileAtLeft.X,(int)tileAtLeft.Y,explodingTileList2)){
						break;
					}
				}
				foreach(var tileAtBelow in gameBoard.TilesBelow(x,y)){
					if(!ExplodeTile((int)tileAtBelow.X,(int)tileAtBelow.Y,explodingTileList4)){
						break;
					}
				}
				foreach(var tileAtAbove in gameBoard.TilesAbove(x,y)){
					if(!ExplodeTile((int)tileAtAbove.X,(int)tileAtAbove.Y,explodingTileList3)){
						break;
					}
				}
				// The loop runs to the longest of the four arms. Each step adds, in order, left,
				// right, top and bottom entries, with null entries padding the arms that are
				// shorter.
				var length=new List<int>{explodingTileList.Count,explodingTileList2.Count,explodingTileList3.Count,explodingTileList4.Count}.Max();
				for(var index=0;index<length;index++){
					if(index<explodingTileList2.Count){
						currentBombSequence.TileList.Add (explodingTileList2[index]);//add left
						currentBombSequence.TileRaduisList.Add(GetRadianceBlast((NormalBoardTile)explodingTileList2[index]));
						var pos=explodingTileList2[index].PositionInBoard;
						var wallToAdd=new List<GenericWall>();
						wallToAdd.Add(WallManager.GetWallAtDirection(pos,WallManager.DirectionFromBoardPosition.Right));
						wallToAdd.Add(WallManager.GetWallAtDirection(pos,WallManager.DirectionFromBoardPosition.Left));
						currentBombSequence.CheckWallExistenseAndAddWallToList(wallToAdd);
					} else {
						currentBombSequence.TileList.Add (null);//add tile null for some delay sequence
						currentBombSequence.TileRaduisList.Add(null);
						currentBombSequence.WallList.Add(null);
					}
					if(index<explodingTileList.Count){
						currentBombSequence.TileList.Add (explodingTileList[index]);//add right
						currentBombSequence.TileRaduisList.Add(GetRadianceBlast((NormalBoardTile)explodingTileList[index]));
						var pos=explodingTileList[index].PositionInBoard;
						var wallToAdd=new List<GenericWall>();
						wallToAdd.Add(WallManager.GetWallAtDirection(pos,WallManager.DirectionFromBoardPosition.Left));
						wallToAdd.Add(WallManager.GetWallAtDirection(pos,WallManager.DirectionFromBoardPosition.Right));
						currentBombSequence.CheckWallExistenseAndAddWallToList(wallToAdd);
					} else {
						currentBombSequence.TileList.Add (null);//add tile null for some delay sequence
						currentBombSequence.TileRaduisList.Add(null);
						currentBombSequence.WallList.Add(null);
					}
					if(index<explodingTileList3.Count){
						currentBombSequence.TileList.Add (explodingTileList3[index]);//add top
						currentBombSequence.TileRaduisList.Add(GetRadianceBlast((NormalBoardTile)explodingTileList3[index]));
						var pos=explodingTileList3[index].PositionInBoard;
						var wallToAdd=new List<GenericWall>();
						wallToAdd.Add(WallManager.GetWallAtDirection(pos,WallManager.DirectionFromBoardPosition.Buttom));
						wallToAdd.Add(WallManager.GetWallAtDirection(pos,WallManager.DirectionFromBoardPosition.Top));
						currentBombSequence.CheckWallExistenseAndAddWallToList(wallToAdd);
					} else {
						currentBombSequence.TileList.Add (null);//add tile null for some delay sequence
						currentBombSequence.TileRaduisList.Add(null);
						currentBombSequence.WallList.Add(null);
					}
					if(index<explodingTileList4.Count){
						currentBombSequence.TileList.Add (explodingTileList4[index]);//add bottom
						currentBombSequence.TileRaduisList.Add(GetRadianceBlast((NormalBoardTile)explodingTileList4[index]));
						var pos=explodingTileList4[index].PositionInBoard;
						var wallToAdd=new List<GenericWall>();
						wallToAdd.Add(WallManager.GetWallAtDirection(pos,WallManager.DirectionFromBoardPosition.Top));
						wallToAdd.Add(WallManager.GetWallAtDirection(pos,WallManager.DirectionFromBoardPosition.Buttom));
						currentBombSequence.CheckWallExistenseAndAddWallToList(wallToAdd);
					} else {
						currentBombSequence.TileList.Add (null);//add tile null for some delay sequence
						currentBombSequence.TileRaduisList.Add(null);
						currentBombSequence.WallList.Add(null);
					}
				}
				checkForTileBombChains(tile,currentBombSequence,currentCombine);
			}

		}

		/// <summary>
		/// Stores the sequence in TempBombSequencePool under its origin position, and the first
		/// sequence stored for a position is kept. Every normal tile the sequence hits that holds a
		/// tile bomb and is not in PathList starts its own sequence. The origin's Mid cube type is
		/// passed on, or -1 when the origin has no Mid cube.
		/// </summary>
		void checkForTileBombChains (NormalBoardTile tile, IBombSequence currentBombSequence,List<CombinationData> currentCombine)
		{
			if(currentBombSequence!=null){
				if(TempBombSequencePool==null){
					TempBombSequencePool=new Dictionary<Vector2, IBombSequence>();
				}
				if(!TempBombSequencePool.ContainsKey(tile.PositionInBoard)){
					TempBombSequencePool.Add(tile.PositionInBoard,currentBombSequence);
				}
			}
			for (int j = 0; j < currentBombSequence.TileList.Count; j++) {
				var otherTile = currentBombSequence.TileList [j];
				// Null padding entries and tiles that are not normal tiles are skipped here.
				if (!(otherTile is NormalBoardTile)) {
					continue;
				}

				if (PathList.Contains (otherTile)) {
					continue;
				}
				if (!CheckIsTileBombInside ((NormalBoardTile)otherTile)) {
					continue;
				}
				if (tile.GetCubeData (TileLayer.Mid) != null) {
					CheckTileBombSequence ((NormalBoardTile)otherTile, (int)tile.GetCubeData (TileLayer.Mid).Type,currentCombine);
				} else {
					CheckTileBombSequence ((NormalBoardTile)otherTile, -1,currentCombine);
				}
			}
		}

		/// <summary>
		/// Puts back the Mid cube types recorded in ChangingCubeTypeList, whose keys are board
		/// positions (x,y); the board is indexed as TileList[y][x]. It then clears the blast state
		/// and calls ProcessConsequence. When the list is null, none of this happens, including the
		/// clearing.
		/// </summary>
		void ResetChangingCube ()
		{
			if(ChangingCubeTypeList==null){
				return;
			}
			foreach (var item in ChangingCubeTypeList) {
				var normalTile = (NormalBoardTile)boardData.TileList[(int)item.Key.y][(int)item.Key.x];
				normalTile.GetCubeData (TileLayer.Mid).Type = item.Value;
			}
			ChangingCubeTypeList.Clear ();
			TempStartTileBlast = null;
			AllBlastListForCheck.Clear ();
			TempBombSequencePool=null;
			ProcessConsequence();
		}
		
		/// <summary>
		/// Returns the adjacent tiles that this tile's cube spreads a blast radius to. The list is
		/// empty when there is no Mid cube or when the cube's config does not emit a radius.
		/// Otherwise it holds each adjacent normal tile whose Mid cube config IsDesBlastRd, with no
		/// tile listed twice.
		/// </summary>
		List<GenericBoardTileData> GetRadianceBlast (NormalBoardTile tile)
		{
			var tileList = new List<GenericBoardTileData>();
			if (tile.GetCubeData (TileLayer.Mid) == null) {
				return tileList;
			}
			var curCube=tile.GetCubeData(TileLayer.Mid);
			var cubeConfig = CubeManager.inst.cubeConfigList[curCube.Type]; 
			
			if(!cubeConfig.IsEmitBlastRd){
				return tileList;
			}
			
			foreach (GameTile<GenericBoardTileData> data in gameBoard.AdjacentTiles((int)tile.PositionInBoard.x,(int)tile.PositionInBoard.y)) {
				var tileData=data.UserData;
				if(!(tileData is NormalBoardTile)||tileData.GetCubeData(TileLayer.Mid)==null) continue;
				var caConfig = CubeManager.inst.cubeConfigList [tileData.GetCubeData (TileLayer.Mid).Type];
				if (caConfig.IsDesBlastRd && !tileList.Contains (tileData)) {
					tileList.Add (tileData);
				}
			}
			
			return tileList;
		}
	
		/// <summary>
		/// Reports whether the board is still animating. It returns false when there is no board,
		/// and true as soon as cube animations are queued. Otherwise it checks the transition of
		/// each Mid cube that has a scene object.
		/// </summary>
		public bool CheckAllCubeIsMoving ()
		{
			if(boardData==null){
				return false;
			}
			if(cubeAnimList.Count>0){
				return true;
			}
			foreach (GameTile<GenericBoardTileData> data in gameBoard.AllTilesByRow()) {
				var tileData=data.UserData;
				if(!(tileData is NormalBoardTile)) continue;
				GenericCube cube = tileData.GetCubeData (TileLayer.Mid);
				if (cube == null || cube.SceneObject == null)
					continue;
				Transition trans = cube.transition;
				if (AnimationDriver.IsMoving (trans)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns each path line object to pathPool and clears the path, blast and consequence
		/// state. It then restores changed cube types through ResetChangingCube. Finally it stops
		/// and despawns the ghost cube and clears the hold and swap fields.
		/// </summary>
		public void ResetPathTileList ()
		{
			foreach (var item in PathList) {
				if (!(item is NormalBoardTile)) {
					continue;
				}
				if (item.LineConnectObject != null) {
					pathPool.Despawn (item.LineConnectObject);
					item.LineConnectObject=null;
				}
			}
			PathList.Clear ();
			TileDrawRadiantList.Clear();
			TileBlastList.Clear();
			TempStartTileBlast=null;
			TempBombSequencePool=null;
			AllBlastListForCheck.Clear ();
			if(consequencePool!=null){
				consequencePool.DespawnAll();
			}
			ConsequenceList.Clear();
			ResetChangingCube ();
			if(_currentGhostCubeData!=null){
				var animator=_currentGhostCubeData.animator;
				// The stop trigger is sent before the cube is despawned and the field is cleared
				// below.
				animator.SetTrigger ("stopghost");
			}
			CubeManager.inst.DeSpawnCube(_currentGhostCubeData);
			_previousSwaptileData = null;
			_currentHoldTileData = null;
			_currentHoldCubeData = null;
			_currentGhostCubeData = null;
		}

		/// <summary>
		/// Returns true only for sequences with IsDelayForOriginalTile set, which in this file
		/// means surround and super bombs. In that case it also sets currentBombSequenceCount and
		/// currentDelayCount back to zero.
		/// </summary>
		bool checkDelayForOriginalTile (IBombSequence currentSequence)
		{
			//check isDelayForOriginalTile==true?
			if(!currentSequence.IsDelayForOriginalTile){
				return false;
			}
			currentBombSequenceCount=0;
			currentDelayCount=0;
			return true;
		}

		/// <summary>
		/// Plays the streak effect at the x and y world position of the origin tile's scene object.
		/// </summary>
		private void playStreakEffect (STREAK_FX_TYPE fxType,GenericBoardTileData originTile)
		{
			Transform tileTransform = originTile.TileSceneObject.transform;
			SFXManager.inst.PlayStreakFX (fxType, tileTransform.position.x, tileTransform.position.y);
		}

		/// <summary>
		/// Picks one break effect for the tile's Mid cube, which must be present. An objective goal
		/// comes first: its type is looked up with time bombs converted to their normal type, and
		/// the cube flies to the objective panel. Next, a time bomb plays the fruit effect for its
		/// normal type. Among other non-normal cubes, only BlastBlocker has an effect. Normal cubes
		/// play the fruit effect for their own type.
		/// </summary>
		private void playCubeBreakEffect (GenericBoardTileData tile)
		{
			var cube=tile.GetCubeData(TileLayer.Mid);
			var oriType=cube.Type;
			var tileTransform=tile.TileSceneObject.transform;
			var cubeType=oriType;
			if(CubeManager.IsTimeBomb (cubeType)){
				cubeType=CubeManager.ConvertTimeBombTypeToNormalCubeType (cubeType);
			}
			var goalIndex=getObjectiveGoalIndexInLevel(cubeType);
			if(goalIndex!=-1){
				SetupFlyingToObjectivePanel(tile,cube,goalIndex,TileLayer.Mid);
			}else if(CubeManager.IsTimeBomb (oriType)){
				SFXManager.inst.PlayFruitFX ((int)cubeType,tileTransform.position.x,tileTransform.position.y);
			}else if(!CubeManager.IsNormalCube(oriType)){
				switch (oriType) {
				case CubeType.BlastBlocker:
					SFXManager.inst.PlayBlockBlastFX(tileTransform.position.x,tileTransform.position.y);
					break;
				}
			}else{
				SFXManager.inst.PlayFruitFX((int)oriType,tileTransform.position.x,tileTransform.position.y);
			}
		}
	}
}
