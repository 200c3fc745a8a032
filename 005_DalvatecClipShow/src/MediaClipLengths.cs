using System;

namespace Dalvatec.ClipShow
{
/// <summary>
/// ClipCollection.ClipLengthInSeconds returns Short, Medium and Long as numbers; All and the
/// longer lengths give 0.
/// </summary>
[Serializable]
public enum MediaClipLengths
{
    All = 0,
    Short = 30000,
    Medium = 60000,
    Long = 90000,
    ReallyLong = 120000,
    NinetyMinutes = 5400000
};
}
