/*
 * A process-wide set of strings, empty at start and open for any caller to add to.
 */
using UnityEngine;
using System.Collections.Generic;

public class TabManager
{
    public static HashSet<string> tabInited = new HashSet<string>();
}
