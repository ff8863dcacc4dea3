public class Character
{
	public string id;
	public string name;
}
