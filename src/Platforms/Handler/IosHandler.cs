/*
 * iOS platform handler; it adds nothing and inherits all MobileHandler behaviour.
 */
using UnityEngine;
using Common;

namespace Platforms.Handler
{
    public class IosHandler : MobileHandler
    {
        
    }
}
