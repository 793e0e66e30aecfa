/*
 * Enumerates the filter modes for choosing the next hi-lo outcome, including Fail.
 */
using System;

namespace Engine
{
    public enum HiLoNextFilter
    {
        Random,
        LogicalOrRandom,
        LogicalOnlyCentered,
        Fail
    }
}
