namespace FenveLin
{
    public partial class DataClass
    {
    }
}
