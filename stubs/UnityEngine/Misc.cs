// Stand-in for small Unity types: Space, ISerializationCallbackReceiver.
namespace UnityEngine
{
    public enum Space
    {
        World,
        Self
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}
