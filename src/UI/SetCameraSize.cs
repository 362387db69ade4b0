/*
 * Holds a camera's base size and its x and y offsets as serialized values behind plain read-write
 * properties, which CameraZoomStager sets for each aspect ratio.
 */
using UnityEngine;

namespace UI
{
    public class SetCameraSize : MonoBehaviour
    {
        [SerializeField] private float _baseSize = 480;
        [SerializeField] private float _xOffset;
        [SerializeField] private float _yOffset;

        private Camera _camera;
        private float _targetSize;
        private Vector3 _targetPosition;
        private Vector3 _positionVelocity;
        private float _sizeVelocity;

        public float XOffset
        {
            get => _xOffset;
            set => _xOffset = value;
        }

        public float YOffset
        {
            get => _yOffset;
            set => _yOffset = value;
        }

        public float BaseSize
        {
            get => _baseSize;
            set => _baseSize = value;
        }

        public void ForceCameraSizePositionUpdate()
        {
        }

        private float GetAspectRatio()
        {
            // In the editor's Device Simulator, UnityEngine.Device.Screen reports the simulated
            // device. Because this is float division, a height of zero gives infinity or NaN
            // rather than throwing.
            return (float)UnityEngine.Device.Screen.width / UnityEngine.Device.Screen.height;
        }
    }
}
