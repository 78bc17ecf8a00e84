/*
 * Declares a callback delegate that receives an exception to report.
 */
using System;

internal delegate void AddStreamException(Exception e);
