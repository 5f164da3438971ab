/*
 * Adds no behaviour to BaseLibary, and its Start and Update hooks are empty.
 */
using UnityEngine;

public class GetLocalVideoListLibary : BaseLibary
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
