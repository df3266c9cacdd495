namespace com.Eldeto.TELBERIAApi
{
	public partial class TELBERIAApi
	{
	}
}
