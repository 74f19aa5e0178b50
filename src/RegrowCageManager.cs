/*
 * Tracks regrowing cages by board position and swaps them between active and inactive with grow
 * and destroy animations. DeactivateRegrowCage switches a cage off and zeroes its turn count.
 * UpdateRegrowCage, called once per turn, counts turns for each inactive position and reactivates
 * it once enough turns have passed and the registered callback reports true for that tile. Status
 * and counts are held in dictionaries keyed by Vector2, while animations are played on the first
 * registered cage found at that position.
 */
using System.Collections.Generic;
using System.Linq;
using GameScenes.Data.GameObject.Cubes;
using UnityEngine;

public class RegrowCageManager
{
    private const string ANIMATION_ACTIVE_CAGE = "Papyrus_Obs_grow";
    private const string ANIMATION_INACTIVE_CAGE = "Papyrus_Obs_destroy";
    /// <summary>
    /// An inactive cage regrows only once its turn count exceeds this value, which is from its
    /// second UpdateRegrowCage call onward.
    /// </summary>
    private const int TURN_BEFORE_REGROW = 1;

    private static RegrowCageManager instance;
    private int currentTurnAfterCageIdle;
    private List<GenericCube> cageList;
    private Dictionary<Vector2, bool> activeStatus;
    private Dictionary<Vector2, int> cageInactiveTurnCount;
    private CheckTileContainNormalCube checkNormalTileCallback;

    /// <summary>
    /// Each construction replaces the static instance that GetInstance returns.
    /// </summary>
    public RegrowCageManager()
    {
        instance = this;
        cageList = new List<GenericCube>();
        activeStatus = new Dictionary<Vector2, bool>();
        cageInactiveTurnCount = new Dictionary<Vector2, int>();
        checkNormalTileCallback = null;
    }

    public void SetupCheckNormalTileCallback(CheckTileContainNormalCube callback)
    {
        checkNormalTileCallback = callback;
    }

    public static RegrowCageManager GetInstance()
    {
        return instance;
    }

    public void AddCage( GenericCube cage)
    {
        // A second cage at a position already known keeps that position's existing status and
        // count.
        if (!cageList.Contains(cage))
        {
            cageList.Add(cage);
            if (!activeStatus.ContainsKey(cage.PositionInBoard))
            {
                activeStatus.Add(cage.PositionInBoard, true);
            }
            if (!cageInactiveTurnCount.ContainsKey(cage.PositionInBoard))
            {
                cageInactiveTurnCount.Add(cage.PositionInBoard, 0);
            }
        }      
    }

    public bool IsRegrowCageIsActive(Vector2 positionInBoard)
    {        
        if (!activeStatus.ContainsKey(positionInBoard))
        {
            return false;
        }
        return activeStatus[positionInBoard];
    }

    public bool IsTopLayerIsRegrownCage(Vector2 pos)
    {
        // Matches the exact x and y of PositionInBoard and is true whenever any registered cage
        // sits there.
        return cageList.Where(x => x.PositionInBoard.x == pos.x && x.PositionInBoard.y == pos.y).FirstOrDefault() != null;
    }

    public void DeactivateRegrowCage(Vector2 pos)
    {        
        // Unknown positions are ignored; calling this again on an inactive cage restarts its count
        // at 0.
        if (isPositionInExistInActiveStatusKey(pos.x, pos.y) && isPositionInExistInTurnCountKey(pos.x, pos.y))
        {
            bool b = activeStatus[pos];
            activeStatus[pos] = false;
            cageInactiveTurnCount[pos] = 0;
            playGrowAnimation(pos , false);            
        }        
    }

    public void UpdateRegrowCage()
    {
        // Keys are copied because values are written inside the loop.
        var keys = activeStatus.Keys.ToList();
        foreach (var each in keys)
        {
            if ( activeStatus[each] )
            {
                continue;
            }

            int count = cageInactiveTurnCount[each];
            count++;
            cageInactiveTurnCount[each] = count;

            // After DeactivateRegrowCage the count is 0; the next update makes it 1 and the one
            // after makes it 2. If the callback then returns true the cage regrows; otherwise it
            // keeps counting and regrows on the first later turn the callback returns true. With
            // no callback set, no cage regrows.
            if (checkNormalTileCallback != null && checkNormalTileCallback(each) && count > TURN_BEFORE_REGROW)
            {
                activeStatus[each] = true;
                playGrowAnimation(each , true);                
            }
        }        
    }

    private void playGrowAnimation( Vector2 pos , bool playActivation )
    {
        // No animation plays when no registered cage matches the position.
        var obj = getRegrowObj(pos);        
        if (obj == null)
        {
            return;
        }

        if (playActivation)
        {
            obj.animation.Play(ANIMATION_ACTIVE_CAGE);
        }
        else
        {
            obj.animation.Play(ANIMATION_INACTIVE_CAGE);
        }
    }

    private bool isPositionInExistInActiveStatusKey(float x, float y)
    {
        return activeStatus.ContainsKey(new Vector2(x, y));
    }

    private bool isPositionInExistInTurnCountKey(float x, float y)
    {
        return cageInactiveTurnCount.ContainsKey(new Vector2(x, y));
    }

    private GenericCube getRegrowObj( Vector2 pos )
    {
        return cageList.Where(x => x.PositionInBoard.x == pos.x && x.PositionInBoard.y == pos.y).FirstOrDefault();
    }

    public delegate bool CheckTileContainNormalCube(Vector2 positionInboard);
}
