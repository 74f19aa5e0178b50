using UnityEngine;

/// <summary>
/// Decides a timed reward draw; a win is forced after three losses in a row, and the base chance
/// drops as the draw is used more.
/// </summary>
public class TALRORALottoGenerator : ILottoGenerator {
    
    int gateId;
    public TALRORALottoGenerator(int gateId) {
        this.gateId = gateId;
    }
    public bool GetLottoResult() {
        //Guaranteed for first time user
        if(gateId == 10002) return true;
        
        // Counts are read before the write below, so the first draw for a new player sees a use
        // count of zero and a 100% chance.
        int lottoUseCount = PersistentStorage.GetInt("LottoUseCount");
        if (!PersistentStorage.Exists("FailLottoCount")) {
            PersistentStorage.SetInt("FailLottoCount",0);
        }        
        int failCount = PersistentStorage.GetInt("FailLottoCount");
        
        //Increment usage count
        PersistentStorage.SetInt("LottoUseCount",lottoUseCount+1);
        
        //Fail 3 time in a row then automaticly give it an success
        if(failCount == 3) {
            //Reset the fail count back to 0
            failCount = 0;
            PersistentStorage.SetInt("FailLottoCount", failCount);
            return true;
        } 
        //This is the worst case scenario 
        else if (lottoUseCount == 4) { 
            return false;
        }
        
        //Clamp the base change to 20%
        int chance = lottoUseCount > 7 ? 20 : 100 - (10 * lottoUseCount);
        
        int ran = UnityEngine.Random.Range(0,100);       
        
        Debug.Log("LottoUseCount :"+lottoUseCount+" Chance :"+chance+" RandonNumber :"+ran+" Result :"+(ran <= chance));  
        
        // Range(0,100) yields 0 to 99, so a chance of 100 always wins and a chance of 20 wins on
        // 21 of 100 values.
        bool result = ran <= chance;
        if(result) {
            //Reset the fail count back
            failCount = 0;
            PersistentStorage.SetInt("FailLottoCount", failCount);            
        } else {
            failCount++;
            PersistentStorage.SetInt("FailLottoCount", failCount);            
        }
        
        return result;
    }
    
    public double WaitingTimeInHour() {
        // Debug builds wait about 36 seconds so the draw can be tested.
        if(Debug.isDebugBuild) return 0.01d;
        return 8d; //8 Hours
    }
}
