/// <summary>
/// Holds an integer error code with its description and formats them as "code : description".
/// </summary>
public class IronSourceError
{

    private string description;
    private int code;

    // Getter method
    public int getErrorCode()
    {

        // getErrorCode and getCode both return this same code field.
        return this.code;
    }

    // Getter method
    public string getDescription()
    {
        return this.description;
    }

    // Getter method
    public int getCode()
    {
        return this.code;
    }

    // Constructor
    public IronSourceError(int errorCode, string errorDescription)
    {
        this.code = errorCode;
        this.description = errorDescription;
    }

    public override string ToString()
    {
        return this.code + " : " + this.description;
    }

}
