/*
 * Callback signatures for native ad events: the internal ones add an int uniqueId, and the
 * validation callback takes a bool success result.
 */
using UnityEngine;

namespace AudienceNetwork
{
    public delegate void FBNativeAdBridgeCallback();
    public delegate void FBNativeAdBridgeErrorCallback(string error);

    internal delegate void FBNativeAdBridgeExternalCallback(int uniqueId);
    internal delegate void FBNativeAdBridgeErrorExternalCallback(int uniqueId, string error);

    public delegate void FBNativeAdHandlerValidationCallback(bool success);
}
