/// <summary>
/// Define the banner size / description.
/// </summary>
public class IronSourceBannerSize
{
    public static IronSourceBannerSize BANNER = new IronSourceBannerSize("BANNER");
	public static IronSourceBannerSize LARGE = new IronSourceBannerSize("LARGE");
	public static IronSourceBannerSize RECTANGLE = new IronSourceBannerSize("RECTANGLE");
	public static IronSourceBannerSize SMART = new IronSourceBannerSize("SMART");


	public string Description
	{
		get { return description; }
	}

    public int Width
	{
		get { return width; }
	}

    public int Height
	{
		get { return height; }
	}


    // Data
	private int width;
	private int height;
	private string description;

    // Constructor
	private IronSourceBannerSize() {}

    /// <summary>
    /// Initializes a new instance of the <see cref="IronSourceBannerSize"/> class with the specified width and height.
    /// </summary>
    /// <param name="width">Width.</param>
    /// <param name="height">Height.</param>
	public IronSourceBannerSize(int width, int height) 
	{ 
		this.width = width;
		this.height = height;
		description = "CUSTOM";
	}
	
	public IronSourceBannerSize(string description) 
	{ 
		this.description = description; 
		this.width = 0; 
		this.height = 0;
	}

}
