using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class CameraForceAspect : MonoBehaviour {
    // set the desired aspect ratio (the values in this example are
    // hard-coded for 16:9, but you could make them into public
    // variables instead so you can set them at design time)
    float targetAspectWidth = 16.0f, targetAspectHeight = 9.0f;

    void Awake() {
        // current viewport height should be scaled by this amount        
        var screenWidth = (float)Screen.width;
        var screenHeight = (float)Screen.height;
        // For a 1280×1024 screen the desired height is 720, so scaleHeight is about 0.70.
        var desiredHeight = screenWidth * (targetAspectHeight / targetAspectWidth);
        var scaleWidth = 1.0f;
        var scaleHeight = 1.0f;
        var x = 0.0f;
        var y = 0.0f;
        var extra = 0.0f;
        scaleHeight = desiredHeight / screenHeight;
        // if scaled height is more than current height, add pillarbox
        if (scaleHeight > 1.00) {
            scaleWidth = screenHeight * (targetAspectWidth / targetAspectHeight);
            scaleWidth /= screenWidth;
            // Centres the viewport: in the pillarbox case, a 2560×1080 screen gives width about
            // 0.75, so each side gets 0.125.
            extra = (1.0f - scaleWidth) / 2.0f;
            x = extra;
        } else // add letterbox
        {
            extra = (1.0f - scaleHeight) / 2.0f;
            y = extra;
        }
        // assign the new rect to the camera viewport
        var cam = GetComponent<Camera>();
        Rect rect;
        rect = new Rect();
        rect.x = x;
        rect.y = y;
        rect.width = scaleWidth;
        rect.height = scaleHeight;
        cam.rect = rect;
    }
}
