/*
 * Tweens a model camera to face a chosen part of the model and puts it back at a captured starting
 * pose. Init records the camera, the camera-to-model distance and the camera's current pose.
 * SwichCameraTarget moves and turns the camera over one second with DOTween, firing the begin
 * callback before the move and the end callback after it. RecoverCamera finishes running tweens
 * and restores the recorded pose.
 */
using DG.Tweening;
using System;
using UnityEngine;

namespace RalvoRo.VLabPlayerViewPad.EntityObserve
{
    class ModelCameraBehavior : MonoBehaviour
    {
        private Action onCameraAnimBegin { get; set; }
        private Action onCameraAnimEnd { get; set; }
        Camera _modelCam;
        Transform _modelTrans;
        Transform targetTrans;
        float _distance;


        Vector3 _originPos;
        Quaternion _originRot;

        Tweener _moveTwe;
        Tweener _rotTwe;

        public void Init(Camera cam, Transform model, Action beginCallBack, Action endCallBack)
        {
            _modelCam = cam;
            _modelTrans = model;


            // This one distance is reused for every part, so each part is viewed from as far away
            // as the camera was from the model's origin at Init.
            _distance = Vector3.Distance(_modelCam.transform.position, _modelTrans.position);

            _originPos = _modelCam.transform.position;
            _originRot = _modelCam.transform.rotation;
            onCameraAnimBegin = beginCallBack;
            onCameraAnimEnd = endCallBack;
        }


        public void SwichCameraTarget(Transform target)
        {
            if (target == null)
            {
                UnityEngine.Debug.LogError("***localObservation target is null ***");
                return;
            }
            if (_moveTwe != null)
            {
                _moveTwe.Kill();
            }
            if (_rotTwe != null)
            {
                _rotTwe.Kill();
            }
            onCameraAnimBegin?.Invoke();

            targetTrans = target;
            // The destination lies _distance along the part's forward axis. A helper object placed
            // there and pointed at the part supplies the rotation to tween to.
            Vector3 tarPos = targetTrans.forward * (_distance) + targetTrans.position;

            GameObject toolObj = new GameObject("CamToolObj");
            toolObj.transform.position = tarPos;
            toolObj.transform.LookAt(targetTrans);
            _moveTwe = _modelCam.transform.DOMove(tarPos, 1f);
            _moveTwe.onComplete = () =>
            {
                GameObject.Destroy(toolObj);
                onCameraAnimEnd?.Invoke();
            };

            _rotTwe = _modelCam.transform.DORotate(toolObj.transform.eulerAngles, 1f);

        }


        public void RecoverCamera()
        {
            if (_moveTwe != null)
            {
                // Kill(true) completes each tween first, so the move's completion handler still
                // destroys its helper object and fires the end callback.
                _moveTwe.Kill(true);
            }
            if (_rotTwe != null)
            {
                _rotTwe.Kill(true);
            }
            _modelCam.transform.position = _originPos;
            _modelCam.transform.rotation = _originRot;
        }



    }

}
