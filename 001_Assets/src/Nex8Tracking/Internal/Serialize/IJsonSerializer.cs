/*
 * Single-method interface for objects that render themselves as a JSON string.
 */
namespace Nex8Tracking.Internal.Serialize
{
    interface IJsonSerializer
    {
        string ToJsonString();

    }
}
