/// <summary>
/// Holds a placement name with its reward name and amount, set once in the constructor and read
/// through getters; ToString joins the three, e.g. "Home : Coins : 50".
/// </summary>
public class IronSourcePlacement {
		
	//Member variables
	private string rewardName;
	private int rewardAmount;
	private string placementName;
   
	/// Constructor
	public IronSourcePlacement (string placementName, string rewardName, int rewardAmount) {	
		this.placementName = placementName;
		this.rewardName = rewardName;
		this.rewardAmount = rewardAmount;
	}
		
	// Functions
	public string getRewardName() { return rewardName; }
	public int getRewardAmount() { return rewardAmount; }
	public string getPlacementName() { return placementName; }		
	public override string ToString ()
	{
		return placementName + " : " + rewardName + " : " + rewardAmount;
	} 
}
