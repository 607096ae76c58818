/// <summary>
/// Holds a social network's web link, app package identifiers and in-app link. Url returns the
/// in-app link once PackageIsInstalled has been called, and the web link otherwise. The installed
/// flag starts false and nothing here resets it.
/// </summary>
public class SocialNetworkInfo
{
	private string url;
	private string packageId;
	private string packageName;
	private string packageUrl;
	private bool packageIsInstalledOnDevice;

	public SocialNetworkInfo(string url, string packageId, string packageName, string packageUrl)
	{
		this.url = url;
		this.packageId = packageId;
		this.packageName = packageName;
		this.packageUrl = packageUrl;
		this.packageIsInstalledOnDevice = false;
	}

	public void PackageIsInstalled()
	{
		packageIsInstalledOnDevice = true;
	}

	public string PackageId
	{
		get
		{
			return this.packageId;
		}
	}

	public string PackageName
	{
		get
		{
			return this.packageName;
		}
	}
	
	public string Url
	{
		get
		{
			return packageIsInstalledOnDevice ? packageUrl : url;
		}
	}
}
