/*
 * A plain InteractiveBase with no added behaviour, for models that need only the default click.
 */
using UnityEngine;

public class InteractiveModel : InteractiveBase
{
    
}
