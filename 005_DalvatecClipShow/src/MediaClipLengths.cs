using System;

namespace Dalvatec.ClipShow
{
/// <summary>
/// ClipCollection.ClipLengthInSeconds returns these values as numbers; All is 0.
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
