/*
 * Holds one static Hashtable for the whole program; it is null until assigned.
 */
using System.Collections;

internal class SharedState
{
	internal static Hashtable Entries;
}
