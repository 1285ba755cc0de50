//one recipe: reqCnts[i] of reqTypes[i] make one result
public class CraftableDef
{
	public ItemType result;
	public ItemType[] reqTypes;
	public int[] reqCnts;

	public CraftableDef(ItemType result, ItemType[] reqTypes, int[] reqCnts)
	{
		this.result = result;
		this.reqTypes = reqTypes;
		this.reqCnts = reqCnts;
	}
}
