// Stand-in for Prime31's Facebook plugin manager (FacebookManager): src/ only names its type.
public class FacebookManager : Prime31.AbstractManager
{
}
