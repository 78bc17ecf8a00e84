/*
 * Declares a delegate type taking a channel name, two link flags, an Input, a range, an integer
 * offset and a coupling string.
 */
using System;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.Scope
{
    public delegate void CallSetRangeAndOffset(string channelName, bool AmplifierSettingsLinkWithChannels, bool TriggerModeLinkWithChannels, Input input, double Range, int Offset, string Coupling);
}
