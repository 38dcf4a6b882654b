/*
 * Captures 540 by 320 previews of the level from the main camera and stores them in
 * LE_LevelEditorMain's MapScreenshots list. A capture happens on a left click outside the GUI, or
 * four times from fixed corner viewpoints on request. Each capture plays a sound and the shutter
 * animation, then a coroutine hides the editor boundary, waits for the end of the frame, renders
 * and reads the screen centre into a texture, and shows the boundary again. The list holds up to
 * eight textures, after which new captures overwrite old ones in rotation. Start must run first,
 * since it caches the camera.
 */
using System.Collections;

using UnityEngine;

using Prinelix;

namespace LE_LevelEditor.Logic
{
    /// <summary>
    /// LE_ScreenshotCamera: Modified Camera script used to take face shots of the current map. These will be used as map previews. 
    /// </summary>
    public class LE_ScreenshotCamera : Singleton<LE_ScreenshotCamera>
    {
        [SerializeField]
        Animation _cameraShutter;

        Transform _camTransform;

        private Camera _cam;

        /// <summary>
        /// Index of the next MapScreenshots slot to overwrite once the list is full; it runs from 0
        /// to 7 and then wraps.
        /// </summary>
        int replacementCounter;


        void Start()
        {
            _cam = Camera.main;
            _camTransform = _cam.GetComponent<Transform>();
        }


        void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                // Clicks that land on the editor GUI never trigger a capture.
                if (!Prinelix.Singleton<LE_LevelEditorMain>.Instance.IsMouseOverGUI())
                    RenderLevelPreviewScreenshot();
            }

        }

        void RenderLevelPreviewScreenshot()
        {
            // Needs an AudioSource on this same GameObject.
            gameObject.GetComponent<AudioSource>().Play() ;
            _cameraShutter.Play();
            StartCoroutine(DrawLevelPreview());
        }

        IEnumerator DrawLevelPreview()
        {
            int imageWidth = 540;
            int imageHeight = 320;

            Singleton<LE_LevelEditorMain>.Instance.Boundary.SetActive(false);

            // Pixels are read at the end of the frame, after rendering has finished.
            yield return new WaitForEndOfFrame();

            Texture2D screenShot = new Texture2D(imageWidth, imageHeight, TextureFormat.RGB24, false);
            Rect cameraPixelRect = _cam.pixelRect;
            // Centres the read area on the screen: on a 1920 by 1080 screen it starts at x 690, y
            // 380.
            Rect readRect = new Rect(
                Screen.width * 0.5f - (float)imageWidth * 0.5f,
                Screen.height * 0.5f - (float)imageHeight * 0.5f,
                (float)imageWidth,
                (float)imageHeight);

            _cam.Render();
            screenShot.ReadPixels(readRect, 0, 0);
            screenShot.Apply(false);

            #region image replacement logic.
            // The ninth capture replaces slot 0 and the tenth replaces slot 1; after slot 7 the
            // counter goes back to 0, and Destroy frees each texture it replaces.
            if (Singleton<LE_LevelEditorMain>.Instance.MapScreenshots.Count >= 8)
            {
                //Replace an old screen shot with the new one.
                Destroy(Singleton<LE_LevelEditorMain>.Instance.MapScreenshots[replacementCounter]);
                Singleton<LE_LevelEditorMain>.Instance.MapScreenshots[replacementCounter] = screenShot;
                replacementCounter++;

                if (replacementCounter >= 8)
                    replacementCounter = 0;
            }
            else
            {
                Singleton<LE_LevelEditorMain>.Instance.MapScreenshots.Add(screenShot);
            }

            #endregion

            Singleton<LE_LevelEditorMain>.Instance.Boundary.SetActive(true);
        }

        /// <summary>
        /// Take 4 screen shots from different angles.
        /// </summary>
        public void TakeManualScreenShots()
        {
            StartCoroutine(TakeManualScreenShotsRoutine());
        }

        IEnumerator TakeManualScreenShotsRoutine()
        {
            //store the current camera position
            Vector3 cameraTempPosition = _camTransform.position;
            Quaternion cameraTempRotation = _camTransform.rotation;

            //Top left.
            _camTransform.transform.position = new Vector3(165f, 0f, 113f);
            _camTransform.transform.LookAt(Vector3.zero);
            RenderLevelPreviewScreenshot();
            // Each capture finishes at the end of this frame, before the camera moves to the next
            // corner.
            yield return null;

            //Bottom left
            _camTransform.position = new Vector3(-165f, 0f, 113f);
            _camTransform.LookAt(Vector3.zero);
            RenderLevelPreviewScreenshot();
            yield return null;

            //Top Right
            _camTransform.position = new Vector3(165f, 0f, -113f);
            _camTransform.LookAt(Vector3.zero);
            RenderLevelPreviewScreenshot();
            yield return null;

            //Bottom Right
            _camTransform.position = new Vector3(-165f, 0f, -113f);
            _camTransform.LookAt(Vector3.zero);
            RenderLevelPreviewScreenshot();
            yield return null;

            // Puts the user's view back once all four corner captures are done.
            _camTransform.position = cameraTempPosition;
            _camTransform.rotation = cameraTempRotation;
        }
       
    }
}
