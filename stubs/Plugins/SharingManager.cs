// Stand-in for Prime31's sharing plugin manager (SharingManager): src/ only names its type.
public class SharingManager : Prime31.AbstractManager
{
}
