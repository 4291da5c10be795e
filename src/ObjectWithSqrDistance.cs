/// <summary>
/// An object with its squared distance to a point, for sorting search results nearest first.
/// </summary>
public class ObjectWithSqrDistance<T>
{
	public float distSqr;
	public T obj;

	public ObjectWithSqrDistance(float distSqr, T obj)
	{
		this.distSqr = distSqr;
		this.obj = obj;
	}
}
