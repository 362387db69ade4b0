// What a mobile build's scenes add: the cloud-save sync beside the persistent managers, and on the
// title the sign-in button and the sign-in requester (a button exposed to the input library). A
// desktop build has none of them.
using UnityEngine;

public static partial class Scenes
{
    static void BuildBootstrap_Mobile()
    {
        if (!Application.isMobilePlatform) return;
        Engine.AddTo<Mobile.MobileHandlerGamesSaveSync>(Object.FindObjectOfType<MainManager>().gameObject);
    }

    static void BuildTitleScene_Mobile()
    {
        if (!Application.isMobilePlatform) return;
        var button = Make<ButtonMobileSignIn>("ButtonMobileSignIn", SceneCanvas);
        Make<TMPro.TextMeshPro>("Text", button);
        Make<Mobile.MobileSignInRequester>("MobileSignInRequester", SceneCanvas,
            ("_exposedButton", (object)Make<Platforms.Ui.RewiredButton>("SignInButton", SceneCanvas)));
    }
}
