// Stand-in for Il2CppInterop: here every object is already a managed one, so a cast is a plain cast.
namespace Il2CppInterop.Runtime.InteropTypes;

public class Il2CppObjectBase
{
    public T Cast<T>() => (T)(object)this;
}
