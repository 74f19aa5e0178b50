/*
 * Posts social activity stories for game events. Each public Post method returns at once unless
 * CYROTO reports a login and the social name is not empty. It then builds a one-entry dictionary
 * that maps an object type to a story link, and sends it through
 * CYROTO.SocialHelper.PostActivityFeed with an action name. The same action is also reported to
 * StandardEventWrapper. The private builders assemble each link by string concatenation from
 * baseUrl, a page name and query parameters that begin with playerName.
 */
using UnityEngine;
using System.Collections.Generic;

public class FacebookFeedHelper
{
    #region public methods
    /// <summary>
    /// Member names are sent as text through ToString, so renaming one changes the posted bomb
    /// value.
    /// </summary>
    public enum BombName { cross, horizontal, super, surround, vertical };
    public static void PostUnlockWorld(int worldNo)
    {
        if (!shouldPostActivity) { return; }
        Dictionary<string,string> param = getUnlockWorldParam(worldNo);
        CYROTO.SocialHelper.PostActivityFeed("junglecubes:unlock", param);
        StandardEventWrapper.GetInstance().FacebookShare("junglecubes:unlock");
    }

    /// <summary>
    /// The booster's member name becomes the booster parameter; world and booster unlocks share one
    /// action and differ only in the dictionary key.
    /// </summary>
    public static void PostUnlockBooster(BoosterTypeDef boosterName)
    {
        if (!shouldPostActivity) { return; }
        Dictionary<string,string> param = getUnlockBoosterParam(boosterName.ToString());
        CYROTO.SocialHelper.PostActivityFeed("junglecubes:unlock", param);
        StandardEventWrapper.GetInstance().FacebookShare("junglecubes:unlock");
    }

    /// <summary>
    /// friendId is passed into the link as the friend's Facebook id parameter.
    /// </summary>
    public static void PostPassPlayer(string friendName, string friendId, int levelNo)
    {
        if (!shouldPostActivity) { return; }
        Dictionary<string,string> param = getPassPlayerParam(friendName, friendId, levelNo);
        CYROTO.SocialHelper.PostActivityFeed("junglecubes:outpace", param);
        StandardEventWrapper.GetInstance().FacebookShare("junglecubes:outpace");
    }

    public static void PostCompleteLevel(int levelNo, int starGained)
    {
        if (!shouldPostActivity) { return; }
        Dictionary<string, string> param = getLevelCompleteParam(levelNo, starGained);
        CYROTO.SocialHelper.PostActivityFeed("junglecubes:complete", param);
        StandardEventWrapper.GetInstance().FacebookShare("junglecubes:complete");
    }

    /// <summary>
    /// Uses the same complete action as PostCompleteLevel; only the boss_level key and page tell
    /// the two apart.
    /// </summary>
    public static void PostCompleteBossLevel(int levelNo)
    {
        if (!shouldPostActivity) { return; }
        Dictionary<string, string> param = getBossLevelCompleteParam(levelNo);
        CYROTO.SocialHelper.PostActivityFeed("junglecubes:complete", param);
        StandardEventWrapper.GetInstance().FacebookShare("junglecubes:complete");
    }

    /// <summary>
    /// Takes no arguments, so the link carries only the player name.
    /// </summary>
    public static void PostShareHeart()
    {
        if (!shouldPostActivity) { return; }
        Dictionary<string, string> param = getHeartSharedParam();
        CYROTO.SocialHelper.PostActivityFeed("junglecubes:share", param);
        StandardEventWrapper.GetInstance().FacebookShare("junglecubes:share");
    }

    public static void PostJoinParty()
    {
        if (!shouldPostActivity) { return; }
        Dictionary<string, string> param = getJoinThePartyParam();
        CYROTO.SocialHelper.PostActivityFeed("junglecubes:join", param);
        StandardEventWrapper.GetInstance().FacebookShare("junglecubes:join");
    }

    public static void PostCreateBomb(BombName bombName)
    {
        if (!shouldPostActivity) { return; }
        Dictionary<string, string> param = getCreateBombParam(bombName.ToString());
        CYROTO.SocialHelper.PostActivityFeed("junglecubes:create", param);
        StandardEventWrapper.GetInstance().FacebookShare("junglecubes:create");
    }
    #endregion

    #region private
    private static Dictionary<string, string> getUnlockWorldParam(int worldNo)
    {
        // Example: a worldNo of 3 yields a world entry whose link ends in worldNo=3, after the
        // player name.
        return new Dictionary<string, string>(){{"world", baseUrl + "world_unlocked?playerName="+playerName+"&worldNo="+worldNo}};
    }

    private static Dictionary<string, string> getUnlockBoosterParam(string boosterName)
    {
        return new Dictionary<string, string>(){{"booster", baseUrl + "booster_unlocked?playerName="+playerName+"&booster="+boosterName}};
    }

    private static Dictionary<string, string> getPassPlayerParam(string friendName, string friendId, int levelNo)
    {
        return new Dictionary<string, string>(){{"profile", baseUrl + "passed_friend?playerName="+playerName+"&friendName="+friendName+"&friendFbId="+friendId+"&levelNo="+levelNo}};
    }

    private static Dictionary<string, string> getLevelCompleteParam(int levelNo, int starGained)
    {
        // Both numbers are appended as decimal text, with starGained after levelNo.
        return new Dictionary<string, string>(){{"level", baseUrl + "level_completed?playerName="+playerName+"&levelNo="+levelNo+"&starGained="+starGained}};
    }

    private static Dictionary<string, string> getBossLevelCompleteParam(int levelNo)
    {
        return new Dictionary<string, string>(){{"boss_level", baseUrl + "boss_level_completed?playerName="+playerName+"&levelNo="+levelNo}};
    }

    private static Dictionary<string, string> getHeartSharedParam()
    {
        return new Dictionary<string, string>(){{"heart", baseUrl + "heart_shared?playerName="+playerName}};
    }

    private static Dictionary<string, string> getJoinThePartyParam()
    {
        return new Dictionary<string, string>(){{"party", baseUrl + "joined_party?playerName="+playerName}};
    }

    private static Dictionary<string, string> getCreateBombParam(string bombName)
    {
        return new Dictionary<string, string>(){{"bomb", baseUrl + "bomb_created?playerName="+playerName+"&bomb="+bombName}};
    }

    /// <summary>
    /// Recomputed on every access from CYROTO.HostName, so a host change applies to the next post.
    /// </summary>
    private static string baseUrl
    {
        get { return CYROTO.HostName + "/open_graph/stories/junglecubes/"; }
    }

    private static string playerName
    {
        get { return CYROTO.SocialName; }
    }

    /// <summary>
    /// Gate checked first by every public Post method; playerName is read again when the link is
    /// built.
    /// </summary>
    private static bool shouldPostActivity
    {
        get { return CYROTO.IsLoggedIn && playerName != string.Empty; }
    }
    #endregion
}
