/*
 * Enums for social link targets, window display modes and smoothing curve choices.
 */
using UnityEngine;

namespace Galnefen {
    public enum SocialLink {
        None,
        Twitter,
        Discord,
    }

    public enum DisplayMode {
        Unsupported,
        Windowed,
        Borderless,
        Fullscreen,
    }


    public enum VoSmooth {
        NONE,
        IN_OUT,
        IN,
        OUT,
        OVER,
    }
}
