/*
 * Exposes a camera view whose work is done through delegates assigned from outside the control:
 * OnStartCamera, OnStopCamera and OnTakePicture are invoked here but never set here. Changing
 * IsDetecting starts or stops the camera through those delegates. TakePicture forwards a capture
 * request on the UI thread. Bindable properties hold the camera name, facing and horizontal flip
 * settings, plus three ICommand properties. Photo wraps captured image bytes.
 */
using System.Windows.Input;
using EvdeTo.Helpers.Extensions;
using Microsoft.Maui.Controls;

namespace EvdeTo.Controls.CameraPreview {
    public class CameraPreview : View {
        #region Fields

        /// <summary>
        /// StartCamera awaits this delegate, and a null value makes StartCamera do nothing.
        /// </summary>
        public Func<Task> OnStartCamera;

        /// <summary>
        /// Called by TakePicture only on the dispatcher thread; if it is null, the capture request
        /// is dropped without notice.
        /// </summary>
        public Action OnTakePicture;

        #endregion

        public static readonly BindableProperty CameraNameProperty =
            BindableProperty.Create(nameof(CameraName), typeof(string), typeof(CameraPreview), null, BindingMode.OneWay);

        public static readonly BindableProperty CameraFacingProperty = BindableProperty.Create(
                nameof(CameraFacing), typeof(CameraFacing), typeof(CameraPreview), CameraFacing.Rear, BindingMode.OneWay
        );

        /// <summary>
        /// Tri-state: null means no override is requested, and only a non-null value makes
        /// OverrideCameraPreviewOrientation true.
        /// </summary>
        public static readonly BindableProperty FlipCameraPreviewHorizontallyProperty =
            BindableProperty.Create(nameof(FlipCameraPreviewHorizontally), typeof(bool?), typeof(CameraPreview), null, BindingMode.OneWay);

        public static readonly BindableProperty FlipCapturedImageHorizontallyProperty =
            BindableProperty.Create(nameof(FlipCapturedImageHorizontally), typeof(bool?), typeof(CameraPreview), null, BindingMode.OneWay);

        public static readonly BindableProperty PhotoTakenCommandProperty =
            BindableProperty.Create(nameof(PhotoTakenCommand), typeof(ICommand), typeof(CameraPreview), null, BindingMode.OneWay);

        public static readonly BindableProperty PreviewStartedCommandProperty =
            BindableProperty.Create(nameof(PreviewStartedCommand), typeof(ICommand), typeof(CameraPreview), null, BindingMode.OneWay);

        public static readonly BindableProperty InitializationFailedCommandProperty =
            BindableProperty.Create(nameof(InitializationFailedCommand), typeof(ICommand), typeof(CameraPreview), null, BindingMode.OneWay);

        public static readonly BindableProperty IsDetectingProperty = BindableProperty.Create(
            nameof(IsDetecting),
            typeof(bool),
            typeof(CameraPreview),
            false,
            BindingMode.TwoWay,
            null,
            async (bindable, oldValue, newValue) => {
                var cameraPreview = (CameraPreview)bindable;
                // The async callback is not awaited by anything, but StartCamera and StopCamera
                // catch and log their own exceptions, so failures do not escape it. MAUI runs the
                // callback only when the stored value actually changes, so setting true while
                // already true does not start the camera again.
                if ((bool)newValue) {
                    await cameraPreview.StartCamera();
                } else {
                    await cameraPreview.StopCamera();
                }
            });

        public string CameraName {
            get => (string)GetValue(CameraNameProperty);
            set => SetValue(CameraNameProperty, value);
        }

        public CameraFacing CameraFacing {
            get => (CameraFacing)GetValue(CameraFacingProperty);
            set => SetValue(CameraFacingProperty, value);
        }

        public bool? FlipCameraPreviewHorizontally {
            get => (bool?)GetValue(FlipCameraPreviewHorizontallyProperty);
            set => SetValue(FlipCameraPreviewHorizontallyProperty, value);
        }

        public bool? FlipCapturedImageHorizontally {
            get => (bool?)GetValue(FlipCapturedImageHorizontallyProperty);
            set => SetValue(FlipCapturedImageHorizontallyProperty, value);
        }

        public ICommand PhotoTakenCommand {
            get => (ICommand)GetValue(PhotoTakenCommandProperty);
            set => SetValue(PhotoTakenCommandProperty, value);
        }

        public ICommand PreviewStartedCommand {
            get => (ICommand)GetValue(PreviewStartedCommandProperty);
            set => SetValue(PreviewStartedCommandProperty, value);
        }

        public ICommand InitializationFailedCommand {
            get => (ICommand)GetValue(InitializationFailedCommandProperty);
            set => SetValue(InitializationFailedCommandProperty, value);
        }

        /// <summary>
        /// Derived rather than bindable: it is true for both true and false and false only for
        /// null, so consumers can tell an unset value apart from an explicit no-flip.
        /// </summary>
        public bool OverrideCameraPreviewOrientation => FlipCameraPreviewHorizontally != null;

        public bool OverrideCapturedImageOrientation => FlipCapturedImageHorizontally != null;

        public bool IsDetecting {
            get => (bool)GetValue(IsDetectingProperty);
            set => SetValue(IsDetectingProperty, value);
        }

        /// <summary>
        /// This is a property rather than a field like the two delegates above, but it is used the
        /// same way: StopCamera awaits it when it is non-null.
        /// </summary>
        public Func<Task> OnStopCamera { get; set; }

        public void TakePicture() {
            // Called off the UI thread, the method queues itself on the dispatcher and returns.
            // The queued call then finds no dispatch required and invokes OnTakePicture. The
            // caller is not told when the capture ran.
            if (Dispatcher.IsDispatchRequired) {
                Dispatcher.Dispatch(TakePicture);
                return;
            }

            OnTakePicture?.Invoke();
        }

        public async Task StartCamera() {
            try {
                // Any exception from the delegate, whether thrown directly or from the awaited
                // task, is logged and swallowed, so callers always see the task complete normally.
                if (OnStartCamera is not null) {
                    await OnStartCamera.Invoke();
                }
            } catch (Exception exc) {
                exc.LogException();
            }
        }

        public async Task StopCamera() {
            try {
                if (OnStopCamera is not null) {
                    await OnStopCamera.Invoke();
                }
            } catch (Exception exc) {
                exc.LogException();
            }
        }
    }

    /// <summary>
    /// Holds captured image bytes; the array passed in is stored as is.
    /// </summary>
    public class Photo {
        public Photo(byte[] bytes) {
            Bytes = bytes;
        }

        public byte[] Bytes { get; }
    }
}
