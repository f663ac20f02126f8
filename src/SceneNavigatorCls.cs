/*
 * Turns a 3D input device's translation vector and angle-axis rotation into camera changes for an
 * ArcGIS scene or globe viewer, and redraws the viewer after each change. NavigateScene converts
 * the camera's observer, target and up vector into a look-at matrix, multiplies it by a
 * rotation-and-translation matrix built with MatrixOps, drops the rotation when the result nears
 * the poles, then writes the observer, target and roll back. NavigateGlobeGlobalMode edits the
 * observer's latitude, longitude and altitude directly. NavigateGlobeLocalMode loads the camera's
 * observer and target into fields, runs private helpers that move those points in place through
 * shared scratch vectors, and then applies them to the camera. Scene and SceneViewer must be set
 * before any navigation call, and an input with zero angle and zero length ends navigation.
 */
using System;
using System.Diagnostics;
using ESRI.ArcGIS.Analyst3D;
using ESRI.ArcGIS.Display;

using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.GlobeCore;

namespace ArcGIS3DxWare
{
    /// <summary>
    /// Implements the mapping from the 3DxDevice output to the world viewer
    /// </summary>
    class SceneNavigatorCls
    {
        /// <summary>
        /// Scales raw device translation. Each navigation method multiplies it again by its own
        /// constant: for example, a device X of 100 becomes 100 * 0.25 * 0.01 = 0.25 in
        /// NavigateScene.
        /// </summary>
        private        double                                m_translationFactor      = 0.25;
        /// <summary>
        /// Passed as the angle scale to ArbitraryAxisToMatrix in NavigateScene, and multiplies the
        /// tilt angle in NavigateGlobeLocalMode; the turn about the up or observer axis uses a
        /// fixed 0.001 instead.
        /// </summary>
        private        double                                m_rotationalFactor       = 0.0003;
        private        double                                m_viewingDistanceLimit   = 1.0;
        /// <summary>
        /// Angle in degrees from the vertical axis within which NavigateScene drops the rotation.
        /// </summary>
        private const  Double                                LIMIT_FROM_AXIS          = 15.0;

        /// <summary>
        /// Math.Asin(1) is pi/2, so S_Rho = 180/pi ≈ 57.2958 degrees per radian, and S_RHOD is its
        /// inverse.
        /// </summary>
        private static double                                S_Rho = 90.0 / Math.Asin(1);
        private static double                                S_RHOD = 1.0 / S_Rho;
        /// <summary>
        /// Static initializers run in textual order, so S_RHOD is already set when Deg2Rad runs
        /// here. cos(15°) ≈ 0.966 is the threshold CheckPoles compares against.
        /// </summary>
        private static double                                cosLimit = Math.Cos(Deg2Rad(LIMIT_FROM_AXIS));

        /// <summary>
        /// m_camera, m_observer and m_target are loaded at the start of NavigateGlobeLocalMode and
        /// read by the helpers it calls; NavigateScene and NavigateGlobeGlobalMode do not use them.
        /// </summary>
        private        ISceneViewer                          m_sceneViewer;
        private        IScene                                m_scene;
        private        ICamera                               m_camera;

        private        IVector3D                             m_upDirection;
        /// <summary>
        /// The helpers change these points' coordinates in place; NavigateGlobeLocalMode assigns
        /// them back to the camera at the end.
        /// </summary>
        private        IPoint                                m_observer;
        private        IPoint                                m_target;
        /// <summary>
        /// Scratch vectors are allocated once and overwritten by each helper, so their contents are
        /// meaningful only inside the helper that last set them.
        /// </summary>
        private        IVector3D                             m_sightVect = new Vector3DClass();
        private        IVector3D                             m_sightNormalVect = new Vector3DClass();
        private        IVector3D                             m_obsVect = new Vector3DClass();
        private        IVector3D                             m_tgtVect = new Vector3DClass();
        private        IVector3D                             m_rotationAxis = new Vector3DClass();
        private        IVector3D                             m_rotationNormal = new Vector3DClass();
        private        IVector3D                             m_checkVect = new Vector3DClass();

        #region Public Functions

        public SceneNavigatorCls()
        {
        }

        public double TranslationFactor
        {
            set
            {
                m_translationFactor = value;
            }

            get
            {
                return m_translationFactor;
            }
        }

        public double RotationalFactor
        {
            set
            {
                m_rotationalFactor = value;
            }

            get
            {
                return m_rotationalFactor;
            }
        }

        public double ViewingDistanceLimit
        {
            set
            {
                m_viewingDistanceLimit = value;
            }

            get
            {
                return m_viewingDistanceLimit;
            }
        }

        /// <summary>
        /// NavigateScene reads this scene's LayerCount and tests whether it is an IGlobe, and
        /// NavigateGlobeLocalMode casts it to IGlobe, so it must be set before navigating.
        /// </summary>
        public IScene Scene
        {
            set
            {
                m_scene = value;
            }
            get
            {
                return m_scene;
            }
        }

        /// <summary>
        /// Supplies the camera that every navigation method reads and changes, and is redrawn after
        /// each change.
        /// </summary>
        public ISceneViewer SceneViewer
        {
            set
            {
                m_sceneViewer = value;
            }
            get
            {
                return m_sceneViewer;
            }
        }

        #endregion

        /// <summary>
        /// Example: pi/2 * 57.2958 = 90.
        /// </summary>
        public static double Rad2Deg(double rad)
        {
            return rad * S_Rho;
        }

        public static double Deg2Rad(double deg)
        {
            return deg * S_RHOD;
        }

        /// <summary>
        /// Turns the camera horizontally by dAzimuth, then, unless bLimitInclination is true, keeps
        /// the observer fixed and moves the target so the sight line's inclination changes by
        /// dInclination. Angle inputs are passed straight to HTurnAround and added to a radian
        /// inclination.
        /// </summary>
        public void ObserverPolarUpdate(ICamera pCamera, double distFactor, double dAzimuth, double dInclination, bool bLimitInclination)
        {
          // --- set the observer's Az and Inc ---

          // azimuth
          if (dAzimuth != 0.0)
          {
            pCamera.HTurnAround(dAzimuth);
          }

          bool bInc;
          IVector3D pUp = pCamera.UpDirection;
          // When the camera's up vector points downward (Z <= 0), the view is upside down, so the
          // inclination change is subtracted instead of added.
          bInc = (pUp.ZComponent > 0) ? true : false;

          // inclination
          if (dInclination != 0.0 && !bLimitInclination)
          {
            double x1, y1, z1, x2, y2, z2;
            double dAz, dInc;
            IPoint pObs = pCamera.Observer;
            pObs.QueryCoords(out x1, out y1);
            z1 = pObs.Z;

            IPoint pTgt = pCamera.Target;
            pTgt.QueryCoords(out x2, out y2);
            z2 = pTgt.Z;

            IVector3D pTrcv = new Vector3DClass();
            pTrcv.SetComponents(x2-x1, y2-y1, z2-z1);
            // Inclination and Azimuth come from the observer-to-target vector in radians; they are
            // converted to degrees for the range checks below.
            dInc = pTrcv.Inclination;
            double dRoll = pCamera.RollAngle, dRoll1;

            dAz = pTrcv.Azimuth;
            double dAzDeg;
            dAzDeg = Rad2Deg(dAz);
            Trace.WriteLine(String.Format("1. Az = {0}, Inc = {1}", dAzDeg, Rad2Deg(dInc)));

            if (bInc) 
            {
              dInc += dInclination;
            }
            else
            {
              dInc -= dInclination;
            }
            Trace.WriteLine(String.Format("2. Az = {0}, Inc = {1}", dAzDeg, Rad2Deg(dInc)));

            double dIncDeg0;
            dIncDeg0 = Rad2Deg(dInc);

            // avoid horizontal and vertical (singularity)
            if (Math.Abs(dIncDeg0-90) < 0.01)
            {
              dIncDeg0 = 89.9;
            }
            else if (Math.Abs(dIncDeg0+90) < 0.01)
            {
              dIncDeg0 = -89.9;
            }

            // When the new inclination passes vertical, the view has gone over the top. Azimuth
            // and roll each turn 180°, and the inclination is then mirrored back into [-90, 90].
            // Example: az 30°, inc 95° becomes az 210°, inc 180 − 95 = 85°, roll + 180.
            if (dIncDeg0 > 90.0 || dIncDeg0 < -90.0)
            {
              dAzDeg += 180;
              // One subtraction wraps a single overshoot back below 360.
              if (dAzDeg >= 360.0) dAzDeg -= 360.0;
              pTrcv.Azimuth = Deg2Rad(dAzDeg);

              dRoll1 = dRoll + 180;
              if (dRoll1 >= 360.0) dRoll1 -= 360.0;
              pCamera.RollAngle = dRoll1;
              Trace.WriteLine(String.Format("3. Az = {0}, Inc = {1}", dAzDeg, dIncDeg0));
            }

            if (dIncDeg0 > 90.0) 
            {
              dIncDeg0 = 180.0 - dIncDeg0;
            }
           else if (dIncDeg0 < -90.0) 
           {
              dIncDeg0 = -180.0 - dIncDeg0;
           }

            Trace.WriteLine(String.Format("4. Az = {0}, Inc = {1}", dAzDeg, dIncDeg0));
            // The adjusted vector is added to the unchanged observer coordinates, so only the
            // target moves.
            pTrcv.Inclination = Deg2Rad(dIncDeg0);
            double dx = 0, dy = 0, dz = 0;
            pTrcv.QueryComponents(ref dx, ref dy, ref dz);
            pTgt.PutCoords(x1 + dx, y1 + dy);
            pTgt.Z = z1 + dz;
            pCamera.Target = pTgt;
        }
        }

        /// <summary>
        /// Returns 1 when element [1,2] of the matrix has magnitude above cosLimit (≈0.966),
        /// otherwise 0; NavigateScene treats nonzero as being too close to a pole to rotate.
        /// </summary>
        private int CheckPoles(double [,] worldToEye)
        {
            if (worldToEye[1,2] > cosLimit || worldToEye[1,2] < -cosLimit)
            {
          return 1;   // we are dangerously close to the poles!
            }
            return 0;
        }

        #region NavigateScene

        /// <summary>
        /// Builds a look-at matrix, applies the device rotation and translation as a matrix
        /// product, and reads the new observer and target back out of the result.
        /// </summary>
        public void NavigateScene(TDx.TDxInput.IVector3D translation, TDx.TDxInput.IAngleAxis rotation)
        {
                    // With no layers the camera is left unchanged and the navigation flags are not
                    // touched.
                    if (m_scene.LayerCount == 0) return;

                    // A zero input means the device is at rest. It clears IsNavigating and, for
                    // globes, resumes the tile fetching that a moving input suspends below.
                    if (rotation.Angle <= 0 && translation.Length <= 0)
                    {
            if (m_scene is IGlobe )
            {
              (m_scene as IGlobe).GlobeDisplay.IsNavigating = false;
              (m_scene as IGlobe).GlobeDisplay.ResumeTileFetch();
                    }
                    else
                    {
              m_scene.SceneGraph.IsNavigating = false;
            }             
            return;
                    }

          // Any nonzero input marks the view as navigating. Globes also suspend tile fetching and
          // switch the camera to pan navigation until a zero input arrives.
          if (m_scene is IGlobe )
          {
            (m_scene as IGlobe).GlobeDisplay.IsNavigating = true;
            (m_scene as IGlobe).GlobeDisplay.SuspendTileFetch();
            (m_sceneViewer.Camera as IGlobeCamera).NavigationType = esriGlobeNavigationType.esriGlobeNavigationPan;
                    }
                    else
                    {
            m_scene.SceneGraph.IsNavigating = true;
                    }

          ICamera lCamera = m_sceneViewer.Camera;
          double  vd = lCamera.ViewingDistance;
          IVector3D  up = lCamera.UpDirection;
          // A NaN up vector returns before the camera is written, although IsNavigating has
          // already been set.
          if (double.IsNaN(up.XComponent) || double.IsNaN(up.YComponent) || double.IsNaN(up.ZComponent))
            return;

          double [] orbit = new double[3];            // the opposite of the observer vector; translation vector for the observer
          double [] target1 = new double[3];            // the target vector of the observer
          double [] upVect = new double[3];           // the target up vector of the observer

          double [] obs_trans = new double[3];        // the observer transformation vector
          double [] obs_rot = new double[3];          // the observer rotation vector

          double[,]  lookatMat = new double[4,4];     // look-at matrix of arcog p.33
          double[,]  trafoMat = new double[4,4];      // transformation (can be rotation or translation) matrix of arcog p.33

      // --- get real observer and target vectors of observer ---
      double x, y, z;
      IPoint pObs = lCamera.Observer;
          pObs.QueryCoords(out x, out y);
          z = pObs.Z;

          // Vectors are stored as (x, z, y): ArcGIS Z goes to index 1 and Y to index 2. The same
          // swap is undone when the results are written back.
          orbit[0] = x;
          orbit[1] = z;
          orbit[2] = y;

      IPoint pTgt = lCamera.Target;
      double  x1, y1, z1;
          pTgt.QueryCoords(out x1, out y1);
          z1 = pTgt.Z;

          target1[0] = x1;
          target1[1] = z1;
          target1[2] = y1;

      IVector3D pUp = lCamera.UpDirection;
      double  x2, y2, z2;
          x2 = pUp.XComponent;
          y2 = pUp.YComponent;
          z2 = pUp.ZComponent;
          upVect[0] = x2;
          upVect[1] = z2;
          upVect[2] = y2;

          // --- construct look-at matrix for current observer and target vectors of observer ---
      lookatMat = MatrixOps.LookAtUpVectorToMatrix(orbit, target1, upVect);

      // --- construct inverse look-at matrix ---
      MatrixOps.InvertMatrix(lookatMat);

      // --- extract translation vector for the observer ---
      obs_trans[0] = -translation.X * m_translationFactor * 0.01;
          // Translation is scaled by m_translationFactor * 0.01, with X negated and Y and Z
          // keeping their sign. For example, device (100, 0, 0) with factor 0.25 gives obs_trans
          // (-0.25, 0, 0).
          obs_trans[1] = translation.Y * m_translationFactor * 0.01;
          obs_trans[2] = translation.Z * m_translationFactor * 0.01;

      // --- extract rotation vector for the observer ---
      obs_rot[0] =  rotation.Angle * rotation.X;
          // The rotation vector is the axis times the angle, with Y and Z negated. The Z part is
          // kept in rZ and applied as roll, so the matrix rotates only about X and Y.
          obs_rot[1] = -rotation.Angle * rotation.Y;
      double rZ = -rotation.Angle * rotation.Z;
      obs_rot[2] = 0;   // rotation on the z axis is applied as roll below

      // --- construct transformation (translation & rotation) matrix according to arcog p.33 ---
      trafoMat = MatrixOps.ArbitraryAxisToMatrix(obs_rot, m_rotationalFactor);

      // Row 3 holds the translation. Negating obs_trans again means X enters with the device's
      // sign and Y and Z with the opposite sign.
      trafoMat[3, 0] = -obs_trans[0];
      trafoMat[3, 1] = -obs_trans[1];
      trafoMat[3, 2] = -obs_trans[2];

      // --- construct current world view matrix which was reversely rotatd and translated ---
      double[,]  worldViewMat = new double[4,4];
      // This trial product is used only to test pole proximity before the transformation is
      // committed.
      worldViewMat = MatrixOps.Mult44x44(lookatMat, trafoMat);

      // --- chack pole access ---
      if (CheckPoles(worldViewMat) != 0)
                    {
        // --- construct reduced transformation (translation) matrix according to arcog p.33 for avoiding world rotation ---
        trafoMat = MatrixOps.MakeIdentityMatrix();

        // Near a pole the rotation is dropped: an identity matrix keeps only the same translation,
        // so the view still moves but does not turn.
        trafoMat[3, 0] = -obs_trans[0];
        trafoMat[3, 1] = -obs_trans[1];
        trafoMat[3, 2] = -obs_trans[2];
                    }

      // --- transform current look at matrix by translations and rotations ---
      lookatMat = MatrixOps.Mult44x44(lookatMat, trafoMat);

      //save real up
      double realUpZ = upVect[1];

          // Decomposes the transformed matrix back into observer, target and up vectors, still in
          // the swapped (x, z, y) order.
          MatrixOps.MatrixToLookAtUpVector(lookatMat, ref orbit, ref target1, ref upVect);

      // --- update observer vectors of observer ---
      x = orbit[0];
          // Undoes the swap: index 2 becomes ArcGIS Y and index 1 becomes Z.
          y = orbit[2];
          z = orbit[1];

          pObs.PutCoords(x, y);
          pObs.Z = z;
          lCamera.Observer = pObs;

      x1 = target1[0];
          y1 = target1[2];
          z1 = target1[1];

          // --- construct inverse look-at matrix ---
      MatrixOps.InvertMatrix(lookatMat);
          pTgt.PutCoords(x1, y1);
          pTgt.Z = z1;
          lCamera.Target = pTgt;

          // applying roll in scenes ends up applying incline, so the z rotation goes to the roll angle
          double myroll = lCamera.RollAngle;
          // The Z rotation changes RollAngle by rZ * 0.01. Example: angle 0.5 about axis (0, 0, 1)
          // gives rZ = -0.5, so roll drops by 0.005.
          myroll = myroll + rZ * 0.01;
          lCamera.RollAngle = myroll;

          m_sceneViewer.Redraw(true);
        }

    /// <summary>
    /// Works only when the globe camera is in global orientation mode; otherwise it returns without
    /// changes. It moves the observer by latitude, longitude and altitude and leaves the navigation
    /// flags alone.
    /// </summary>
    public void NavigateGlobeGlobalMode(TDx.TDxInput.IVector3D translation, TDx.TDxInput.IAngleAxis rotation) {
      if ((m_sceneViewer.Camera as IGlobeCamera).OrientationMode != esriGlobeCameraOrientationMode.esriGlobeCameraOrientationGlobal)
        return;

      (m_sceneViewer.Camera as IGlobeCamera).NavigationType = esriGlobeNavigationType.esriGlobeNavigationOrbit;

      IGlobeCamera  pGCam = m_sceneViewer.Camera as IGlobeCamera;

      double    lat = 0, lng = 0, mGlobeRadiusMeters = 0;
      pGCam.GetObserverLatLonAlt(ref lat, ref lng, ref mGlobeRadiusMeters);
      // Device Z changes latitude and X changes longitude by 0.1 * factor per unit, and Y changes
      // altitude by 10 * factor. Example: X = 10 with factor 0.25 adds 0.25 to the longitude.
      lat += -translation.Z * m_translationFactor*0.1;
      lng += translation.X * m_translationFactor*0.1;
      mGlobeRadiusMeters += translation.Y * m_translationFactor*10;
      // A single wrap keeps longitude in [-180, 180], so 179.9 + 0.25 = 180.15 becomes -179.85.
      // Latitude is clamped to ±89 and altitude to at least 0.001.
      if (lng > 180) lng -= 360;
      if (lng < -180) lng += 360;
      if (lat > 89.0) lat = 89.0;
      if (lat < -89) lat = -89;
      if (mGlobeRadiusMeters <= 0.001) mGlobeRadiusMeters = 0.001;

      pGCam.SetObserverLatLonAlt(lat, lng, mGlobeRadiusMeters);

      double dTargetLat = 0, dTargetLng = 0, dTargetAltitude = 0;
      pGCam.GetTargetLatLonAlt(ref dTargetLat, ref dTargetLng, ref dTargetAltitude);
      double GlobeRadiusKilometres = ((m_scene as IGlobe).GlobeDisplay as IGlobeDisplayRendering).GlobeRadius/1000.0;
      // The target keeps its latitude and longitude but gets an altitude of minus the globe radius
      // divided by 1000.
      pGCam.SetTargetLatLonAlt(dTargetLat, dTargetLng, -GlobeRadiusKilometres);

      m_sceneViewer.Redraw(true);
    }

    #endregion

    #region NavigateGlobe

    /// <summary>
    /// Rotates the observer and target position vectors about the axis up × sight, so both swing
    /// around the origin toward the heading. Rotate keeps their distance from the origin. Zero
    /// angle, a sight vector shorter than 1e-8, or an up vector parallel to the sight returns with
    /// nothing moved.
    /// </summary>
    void OrbitObserverAndTargetAlongTheHeadingDirection(double angleRadians)
        {
            if (angleRadians == 0) return;
            m_sightVect.ConstructDifference(m_target, m_observer);
            if (m_sightVect.Magnitude < 1e-8) return;
            m_obsVect.SetComponents(m_observer.X, m_observer.Y, m_observer.Z);
            double distanceObserver2Sphere = m_obsVect.Magnitude;
            m_tgtVect.SetComponents(m_target.X, m_target.Y, m_target.Z);
            double distanceTarget2Sphere = m_tgtVect.Magnitude;

            m_rotationAxis.ConstructCrossProduct(m_camera.UpDirection, m_sightVect);
            if (m_rotationAxis.Magnitude == 0) return;
            m_rotationAxis.Normalize();

            m_obsVect.Rotate(angleRadians, m_rotationAxis);
            m_observer.X = m_obsVect.XComponent;
            m_observer.Y = m_obsVect.YComponent;
            m_observer.Z = m_obsVect.ZComponent;

            m_tgtVect.Rotate(angleRadians, m_rotationAxis);
            m_target.X = m_tgtVect.XComponent;
            m_target.Y = m_tgtVect.YComponent;
            m_target.Z = m_tgtVect.ZComponent;
        }

        /// <summary>
        /// The axis is observer × (up × sight), so both points swing around the origin sideways to
        /// the heading instead of along it. A zero axis leaves them unchanged.
        /// </summary>
        void OrbitObserverAndTargetAlongTheHeadingNormal(double angleRadians)
        {
            if (angleRadians == 0) return;
            m_sightVect.ConstructDifference(m_target, m_observer);
            m_obsVect.SetComponents(m_observer.X, m_observer.Y, m_observer.Z);
            double distanceObserver2Sphere = m_obsVect.Magnitude;
            m_tgtVect.SetComponents(m_target.X, m_target.Y, m_target.Z);
            double distanceTarget2Sphere = m_tgtVect.Magnitude;

            m_rotationNormal.ConstructCrossProduct(m_camera.UpDirection, m_sightVect);
            m_rotationNormal.Normalize();
            m_rotationAxis.ConstructCrossProduct(m_obsVect, m_rotationNormal);
            if (m_rotationAxis.Magnitude == 0) return;
            m_rotationAxis.Normalize();

            m_obsVect.Rotate(angleRadians, m_rotationAxis);
            m_observer.X = m_obsVect.XComponent;
            m_observer.Y = m_obsVect.YComponent;
            m_observer.Z = m_obsVect.ZComponent;

            m_tgtVect.Rotate(angleRadians, m_rotationAxis);
            m_target.X = m_tgtVect.XComponent;
            m_target.Y = m_tgtVect.YComponent;
            m_target.Z = m_tgtVect.ZComponent;
        }

        /// <summary>
        /// Shifts observer and target by the unit sight vector times factor, so the sight vector is
        /// unchanged; a negative factor moves backward.
        /// </summary>
        void MoveObserverAndTargetAlongTheSightingDirection(double factor)
        {
            if (factor == 0) return;
            m_sightVect.ConstructDifference(m_target, m_observer);
            m_sightVect.Normalize();
            m_sightVect.Scale(factor);

            m_observer.X += m_sightVect.XComponent;
            m_observer.Y += m_sightVect.YComponent;
            m_observer.Z += m_sightVect.ZComponent;
            m_target.X += m_sightVect.XComponent;
            m_target.Y += m_sightVect.YComponent;
            m_target.Z += m_sightVect.ZComponent;
        }

        /// <summary>
        /// The shift direction up × sight is perpendicular to both the camera's up vector and the
        /// sight line, so the move is sideways.
        /// </summary>
        void MoveObserverAndTargetAlongTheSightingNormal(double factor)
        {
            if (factor == 0) return;
            m_sightVect.ConstructDifference(m_target, m_observer);
            m_sightNormalVect.ConstructCrossProduct(m_camera.UpDirection, m_sightVect);
            m_sightNormalVect.Normalize();
            m_sightNormalVect.Scale(factor);

            m_observer.X += m_sightNormalVect.XComponent;
            m_observer.Y += m_sightNormalVect.YComponent;
            m_observer.Z += m_sightNormalVect.ZComponent;
            m_target.X += m_sightNormalVect.XComponent;
            m_target.Y += m_sightNormalVect.YComponent;
            m_target.Z += m_sightNormalVect.ZComponent;
        }

        /// <summary>
        /// Both points move by the same offset along the camera's normalized up direction, so the
        /// sight vector is unchanged.
        /// </summary>
        void MoveObserverAndTargetAlongTheUpDirection(double factor)
        {
            if (factor == 0) return;
            IVector3D upVector = (IVector3D) m_camera.UpDirection;
            upVector.Normalize();
            upVector.Scale(factor);

            m_observer.X += upVector.XComponent;
            m_observer.Y += upVector.YComponent;
            m_observer.Z += upVector.ZComponent;
            m_target.X += upVector.XComponent;
            m_target.Y += upVector.YComponent;
            m_target.Z += upVector.ZComponent;
        }

        /// <summary>
        /// Changes the observer's and target's distance from the origin by translationZ. Only the
        /// observer is floored at 1. Example: observer distance 1.2 with translationZ -0.5 gives
        /// 0.7, which is clamped to 1. A target left below 1 is handled later by
        /// SetTargetAboveGround.
        /// </summary>
        void MoveObserverAndTargetUpDown(double translationZ)
        {
            if (translationZ == 0) return;
            m_obsVect.SetComponents(m_observer.X, m_observer.Y, m_observer.Z);
            m_obsVect.Magnitude += translationZ;
            if (m_obsVect.Magnitude < 1) m_obsVect.Magnitude = 1;
            m_observer.X = m_obsVect.XComponent;
            m_observer.Y = m_obsVect.YComponent;
            m_observer.Z = m_obsVect.ZComponent;

            m_tgtVect.SetComponents(m_target.X, m_target.Y, m_target.Z);
            m_tgtVect.Magnitude += translationZ;
            m_target.X = m_tgtVect.XComponent;
            m_target.Y = m_tgtVect.YComponent;
            m_target.Z = m_tgtVect.ZComponent;
        }

        /// <summary>
        /// Rotates the unit sight vector about the line from the observer toward the origin, then
        /// restores its length, so the target circles the observer at the same distance.
        /// </summary>
        void RotateAroundObserverVector(double angleRadians)
        {
            if (angleRadians == 0) return;
            IVector3D upDirection = (IVector3D) m_camera.UpDirection;
            m_sightVect.ConstructDifference(m_target, m_observer);
            double magnitude = m_sightVect.Magnitude;
            m_sightVect.Normalize();
            m_obsVect.SetComponents(-m_observer.X, -m_observer.Y, -m_observer.Z);
            m_sightVect.Rotate(angleRadians, m_obsVect);
            m_sightVect.Scale(magnitude);
            m_target.X = m_observer.X + m_sightVect.XComponent;
            m_target.Y = m_observer.Y + m_sightVect.YComponent;
            m_target.Z = m_observer.Z + m_sightVect.ZComponent;
        }

        /// <summary>
        /// Same as the turn above, but the axis is the camera's up direction.
        /// </summary>
        void RotateAroundTheUpDirection(double angleRadians)
        {
            if (angleRadians == 0) return;
            IVector3D upDirection = (IVector3D) m_camera.UpDirection;
            m_sightVect.ConstructDifference(m_target, m_observer);
            double magnitude = m_sightVect.Magnitude;
            m_sightVect.Normalize();
            m_sightVect.Rotate(angleRadians, upDirection);
            m_sightVect.Scale(magnitude);
            m_target.X = m_observer.X + m_sightVect.XComponent;
            m_target.Y = m_observer.Y + m_sightVect.YComponent;
            m_target.Z = m_observer.Z + m_sightVect.ZComponent;
        }

        /// <summary>
        /// Tilts the sight vector about up × sight and returns whether the target moved. The angle
        /// from asin(|sight × -obs| / (|sight||obs|)) lies between the sight line and the line to
        /// the origin, in [0, π/2]. The tilt is refused when a step larger than that angle would
        /// drive it below zero, or when the result falls under
        /// SpaceDeviceEnvClass.s_angleLimitDegrees.
        /// </summary>
        bool RotateTheSightVectorAroundTheHeadingNormal(double angleRadians)
        {
            if (angleRadians == 0) return false;
            m_sightVect.ConstructDifference(m_target, m_observer);
            if (m_sightVect.Magnitude == 0) return false;
            m_obsVect.SetComponents(-m_observer.X, -m_observer.Y, -m_observer.Z);
            m_checkVect.ConstructCrossProduct(m_sightVect, m_obsVect);
            double angleDegrees, angleDegreesNew;
            double angle = Math.Asin(m_checkVect.Magnitude/(m_sightVect.Magnitude*m_obsVect.Magnitude));
            angleDegrees = Rad2Deg(angle);
            double angleNew = angle - angleRadians;
            angleDegreesNew = Rad2Deg(angleNew);
            if (Math.Abs(angle) < Math.Abs(angleRadians) && angleNew < 0)
                return false;
            double distanceObserver2Sphere = m_obsVect.Magnitude;
            m_rotationAxis.ConstructCrossProduct(m_camera.UpDirection, m_sightVect);
            if (m_rotationAxis.Magnitude == 0) return false;
            m_rotationAxis.Normalize();
            m_sightVect.Rotate(angleRadians, m_rotationAxis);
            m_checkVect.ConstructCrossProduct(m_sightVect, m_obsVect);
            angleDegrees = Rad2Deg(Math.Asin(m_checkVect.Magnitude/(m_sightVect.Magnitude*m_obsVect.Magnitude)));
            // Only m_sightVect has been rotated so far, so returning here leaves the target where
            // it was.
            if (Math.Abs(angleDegrees) < SpaceDeviceEnvClass.s_angleLimitDegrees) return false;
            m_target.X = m_observer.X + m_sightVect.XComponent;
            m_target.Y = m_observer.Y + m_sightVect.YComponent;
            m_target.Z = m_observer.Z + m_sightVect.ZComponent;
            m_tgtVect.SetComponents(m_target.X, m_target.Y, m_target.Z);
            if (m_tgtVect.Magnitude < 1)
            {
                // A target inside the unit sphere is pulled back along the sight line to 0.8 of
                // the observer's height above it. Example: observer distance 1.5 gives a sight
                // length of (1.5 − 1) * 0.8 = 0.4.
                m_sightVect.Magnitude = (m_obsVect.Magnitude - 1) * 0.8;
                m_target.X = m_observer.X + m_sightVect.XComponent;
                m_target.Y = m_observer.Y + m_sightVect.YComponent;
                m_target.Z = m_observer.Z + m_sightVect.ZComponent;
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Orbit the observer and the target along the heading direction
        /// </summary>
        /// <param name="factor"></param>
        public void MoveForwardBackward(double factor)
        {
            // Despite its name, factor is used as a rotation angle in radians about the origin,
            // not a distance.
            OrbitObserverAndTargetAlongTheHeadingDirection(factor);
        }

        /// <summary>
        /// Orbit the observer and the target along the heading normal direction
        /// </summary>
        /// <param name="factor"></param>
        public void PanLeftRight(double factor)
        {
            OrbitObserverAndTargetAlongTheHeadingNormal(factor);
        }

        /// <summary>
        /// Move the observer and the target away from or towards the globe center
        /// </summary>
        /// <param name="factor"></param>
        public void MoveUpDown(double factor)
        {
            // factor is added to the observer's and target's distance from the origin.
            MoveObserverAndTargetUpDown(factor);
        }

        /// <summary>
        /// Rotate the sight vector around the observer vector
        /// </summary>
        /// <param name="angleRadians"></param>
        public void TurnAround(double angleRadians)
        {
            RotateAroundObserverVector(angleRadians);
        }

        /// <summary>
        /// Rotate around the heading normal
        /// </summary>
        /// <param name="angleRadians"></param>
        public void TiltUpDown(double angleRadians)
        {
            // The result is discarded, so a refused tilt has no effect.
            RotateTheSightVectorAroundTheHeadingNormal(angleRadians);
        }

        /// <summary>
        /// Updates the target so it is never below the surface of the Globe
        /// </summary>
        public void SetTargetAboveGround()
        {
            // Runs last in NavigateGlobeLocalMode so that, whatever the earlier steps did, the
            // target's distance from the origin is not left below 1, by the same rule as the tilt
            // helper.
            m_sightVect.ConstructDifference(m_target, m_observer);
            m_obsVect.SetComponents(m_observer.X, m_observer.Y, m_observer.Z);
            m_tgtVect.SetComponents(m_target.X, m_target.Y, m_target.Z);
            if (m_tgtVect.Magnitude < 1)
            {
                m_sightVect.Magnitude = (m_obsVect.Magnitude - 1) * 0.8;
                m_target.X = m_observer.X + m_sightVect.XComponent;
                m_target.Y = m_observer.Y + m_sightVect.YComponent;
                m_target.Z = m_observer.Z + m_sightVect.ZComponent;
            }
        }

        /// <summary>
        /// 3D/G navigation: called from 3D orb with translation x,y,z and axis x,y,z and rotation angle
        /// </summary>
        /// <param name="translation"></param>
        /// <param name="rotation"></param>
        public void NavigateGlobeLocalMode(TDx.TDxInput.IVector3D translation, TDx.TDxInput.IAngleAxis rotation)
        {
            // The scene must be an IGlobe here. A zero input stops navigating and resumes tile
            // fetching; any other input suspends it until the next zero input.
            IGlobeDisplay pGlobeDisplay = (m_scene as IGlobe).GlobeDisplay;
            if (rotation.Angle <= 0 && translation.Length <= 0)
            {
                pGlobeDisplay.IsNavigating = false;
                pGlobeDisplay.ResumeTileFetch();
                return;
            }
            pGlobeDisplay.IsNavigating = true;
            pGlobeDisplay.SuspendTileFetch();


            (m_sceneViewer.Camera as IGlobeCamera).NavigationType = esriGlobeNavigationType.esriGlobeNavigationPan;

            // The helpers below change these fetched points in place. If either is empty, the
            // method returns without applying anything and leaves tile fetching suspended.
            m_camera = m_sceneViewer.Camera;
            m_observer = m_camera.Observer;
            m_target = m_camera.Target;
            if (m_observer.IsEmpty || m_target.IsEmpty) return;

            // Free mode moves relative to the camera's own up and sight directions; the other mode
            // orbits both points about the origin. Each step recomputes the sight vector from the
            // points the previous step left, so order matters. Example: translation Z = 100 with
            // factor 0.25 gives -0.25 units forward in free mode, but -0.25 radians of orbit in
            // the other mode.
            if (SpaceDeviceEnvClass.FreeNavigationMode)
            {
                TiltUpDown(-rotation.X * rotation.Angle * m_rotationalFactor);
                RotateAroundTheUpDirection(rotation.Y * rotation.Angle * 0.001);
                MoveObserverAndTargetAlongTheSightingDirection(-translation.Z * m_translationFactor * 0.01);
                MoveObserverAndTargetAlongTheSightingNormal(-translation.X * m_translationFactor * 0.01);
                MoveObserverAndTargetAlongTheUpDirection(translation.Y * m_translationFactor * 0.01);
            }
            else
            {
                TiltUpDown(-rotation.X * rotation.Angle * m_rotationalFactor);
                TurnAround(-rotation.Y * rotation.Angle * 0.001);
                MoveForwardBackward(-translation.Z * m_translationFactor * 0.01);
                PanLeftRight(-translation.X * m_translationFactor * 0.01);
                // Vertical movement here uses 0.001 rather than 0.01, so the same device Y moves
                // the observer ten times less than in free mode.
                MoveUpDown(translation.Y * m_translationFactor * 0.001);
            }
            SetTargetAboveGround();

            // The camera gets the changed points, Apply commits them, and the camera is then
            // assigned back to the viewer before the redraw.
            m_camera.Observer = m_observer;
            m_camera.Target = m_target;
            m_camera.Apply();
            m_sceneViewer.Camera = m_camera;
            m_sceneViewer.Redraw(true);
        }
    }
}
