// Stand-in for Vectrosity's RefInt: an int passed by reference between the VectorManager and its users.
public class RefInt
{
	public int i;

	public RefInt(int value)
	{
		i = value;
	}
}
