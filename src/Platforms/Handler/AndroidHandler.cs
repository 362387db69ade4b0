/*
 * Android platform handler with no members of its own; all behaviour comes from MobileHandler.
 */
using UnityEngine;
using TMPro;
using Platforms.Mobile;
using Platforms.Achievements;
using Common;
using Platforms.Mobile.Ios;

namespace Platforms.Handler
{
    public class AndroidHandler : MobileHandler
    {
        
    }
}
