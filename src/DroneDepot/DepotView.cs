/*
 * Turns pointer, keyboard and gamepad input into depot actions and camera motion for the
 * DepotController passed to ShowDepot. On each Update the pointer goes through one of three cursor
 * modes. The first places a pending structure. The second carries a grabbed entity. The third is
 * default hovering, where a press can become a grab through the GrabState machine. Results leave
 * through the public Action callbacks for build, cancel, delete, rotate, and grab start, tick and
 * end. The highlight, grab entity and selected slot are shared fields that these modes pass
 * between them. ShowDepot must run before the cursor code, since that code reads the depot's state
 * and grid.
 */
using Outlines;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using Vodeo;

namespace DroneDepot
{
    public class DepotView : MonoBehaviour
    {
        /// <summary>
        /// Invoked by the build cursor with the pending structure on every frame the pointer drags
        /// over a valid placement, so one drag can fire it many times.
        /// </summary>
        public Action<PendingStructure> onTryBuild;
        /// <summary>
        /// Invoked on right-click or the cancel button while a structure is pending; this view does
        /// not clear the pending structure itself.
        /// </summary>
        public Action onCancelBuild;
        /// <summary>
        /// Delete and rotate are raised by the default cursor only while the build layer is active,
        /// with the cell under the pointer or under the hovered entity.
        /// </summary>
        public Action<Cell> onDeleteCell;
        public Action<Cell> onRotateCell;

        /// <summary>
        /// Start receives the camera centre from DepotCamera.I, tick receives the pointer's screen
        /// position on each held frame, and end receives lastValidCell as the drop cell.
        /// </summary>
        public Action<IDepotGrabEntity, Vector2> onGrabStart;
        public Action<IDepotGrabEntity, Vector2> onGrabTick;
        public Action<IDepotGrabEntity, Cell> onGrabEnd;

        [Header("Stamps")]
        public TextStampInfo stampInfo;
        public Color goodStampColor;
        public Color badStampColor;
        public Color warningStampColor;

        [Header("Pointers")]
        public DepotCamera depotCamera; 
        public GameObject gridCursor;
        public AudioManager audioManager;
        /// <summary>
        /// Seconds a press must last, unless the pointer has moved, before a grab intent on a
        /// grabbable entity becomes a grab.
        /// </summary>
        public float dragTime = 0.5f;

        [Header("Selection")]
        public LayerMask selectionMask;

        [Header("Camera")]
        public float camMinSpeed = 0.1f;
        public float camAccel = 1f;
        public float camMaxSpeed = 1f;
        public float camDecel = 1f;
        public float rotMinSpeed = 0.1f;
        public float rotAccel = 1f;
        public float rotMaxSpeed = 1f;
        public float rotDecel = 1f;
        /// <summary>
        /// A rotate press released sooner than this many seconds makes the angle ease to the next
        /// 45-degree step.
        /// </summary>
        public float rotSnapTimeThreshold = 0.25f;
        public float rotSnapSpeedThreshold = 1f;
        /// <summary>
        /// Lerp rate toward snapToAngle, multiplied by unscaled delta time each frame.
        /// </summary>
        public float rotSnap = 5f;

        /// <summary>
        /// menu, state and grid are read through depot on every access, so they fail with a null
        /// reference until ShowDepot has run.
        /// </summary>
        public DepotController depot { get; private set; }
        public DepotMenuController menu { get { return depot.menu; } }
        public DepotState state { get { return depot.state; } }
        public DepotGrid grid { get { return state.grid; } }

        /// <summary>
        /// Build mode depends entirely on the pending structure's validity, which
        /// SetPendingStructure changes.
        /// </summary>
        public bool isBuilding { get { return pendingStructure.isValid; } }

        public bool isGrabbing
        {
            get
            {
                return grabState == GrabState.Grabbing || grabState == GrabState.Grabbing_Locked;
            }
        }
        /// <summary>
        /// Set by GrabObject and cleared by UngrabObject only after onGrabEnd has been raised, so
        /// the end handler still receives it.
        /// </summary>
        public IDepotGrabEntity grabEntity { get; private set; }


        /// <summary>
        /// The latest non-null cell under the pointer, or under the hovered entity when a grab
        /// ends; it is the drop cell passed to onGrabEnd and is seeded with the grid's origin cell.
        /// </summary>
        public Cell lastValidCell { get; set; }

        /// <summary>
        /// Slot lit while a Worker is dragged over it; it is deselected before being replaced or
        /// cleared.
        /// </summary>
        StructureSlot selectedSlot;
        /// <summary>
        /// The one entity whose outline is on; only HighlightEntity and UnhighlightEntity write it.
        /// </summary>
        IDepotHoverEntity highlightEntity;

        PendingStructure pendingStructure;

        /// <summary>
        /// x pans along the camera's right and y along its flattened forward.
        /// </summary>
        Vector3 camVel;

        float rotSpeed;
        float rotAngle;
        float snapToAngle;

        /// <summary>
        /// Recomputed on each rotate release; while true, the angle keeps easing toward snapToAngle
        /// on un-pressed frames.
        /// </summary>
        bool forceSnap;

        GrabState grabState;
        /// <summary>
        /// Set by GrabObject so that the click that started a grab is not read as its release on
        /// the next grab-cursor frame.
        /// </summary>
        bool grabbedThisFrame;
        bool firstFrame;

        /// <summary>
        /// None becomes Intent on a press over a grabbable entity, and Intent becomes Grabbing once
        /// that press drags long or far enough; Grabbing_Locked comes only from GrabObject with
        /// locked set and holds the grab without a drag.
        /// </summary>
        enum GrabState { None, Intent, Grabbing, Grabbing_Locked }

        public void ShowDepot(DepotController depot)
        {
            this.depot = depot;

            // Gives the drop cell a starting value so that a grab can end before the pointer has
            // touched the grid.
            lastValidCell = grid.GetCell(Vector3Int.zero);

            // The input actions are started on the next Update rather than here.
            firstFrame = true;
        }

        public void ClearDepot()
        {
            VodeoInput.I.StopProcessingAction(VodeoInput.I.GetAction("Move"));
            VodeoInput.I.StopProcessingAction(VodeoInput.I.GetAction("Click"));
            VodeoInput.I.StopProcessingAction(VodeoInput.I.GetAction("RotateCamera"));

            Debug.LogWarning("Not implemented.");
        }

        private void Update()
        {
            if (firstFrame)
            {
                VodeoInput.I.StartProcessingAction(VodeoInput.I.GetAction("Move"));
                VodeoInput.I.StartProcessingAction(VodeoInput.I.GetAction("Click"));
                VodeoInput.I.StartProcessingAction(VodeoInput.I.GetAction("RotateCamera"));
                firstFrame = false;
            }

            // The cursor runs before the camera, so the pointer is resolved against the previous
            // frame's camera transform.
            UpdateCursor();
            UpdateCamera();
        }

        void UpdateCursor()
        {
            var pointer = VodeoInput.I.currentPointer;

            // With no pointer, the grid cursor and any highlight are hidden and no mode method
            // runs, so any grab state stays as it was.
            if (pointer == null)
            {
                gridCursor.SetActive(false);
                UnhighlightEntity();
                return;
            }

            var worldPos = VodeoInput.WorldPos(pointer.screenPosition, Vector3.up);

            var coords = state.grid.WorldToCoords(worldPos);
            var cell = state.grid.GetCell(coords);

            // Off-grid positions leave lastValidCell unchanged.
            if (cell != null)
            {
                lastValidCell = cell;
            }

            // The cursor snaps to the computed coordinates even off the grid; the mode methods
            // decide whether it is visible.
            gridCursor.transform.position = state.grid.CoordsToWorld(coords);

            // Build mode takes precedence over grabbing, and exactly one mode method runs each
            // frame.
            if (isBuilding)
            {
                UpdateBuildCursor(pointer, cell);
            }
            else if (isGrabbing)
            {
                UpdateGrabCursor(pointer, cell);
            }
            else
            {
                UpdateDefaultCursor(pointer, cell);
            }
        }

        void UpdateBuildCursor(VodeoInput.GenericPointer pointer, Cell cell)
        {
            // Off the grid only the cursor is hidden; placement, rotate and cancel are all skipped
            // for this frame.
            if (cell == null)
            {
                gridCursor.SetActive(false);
                return;
            }

            // The pending structure is moved to this cell before grid.CanBuild receives it.
            pendingStructure.cell = cell;
            gridCursor.SetActive(true);

            var canBuild = grid.CanBuild(pendingStructure);
            // Money is cast to int before the comparison, so any fractional part is dropped.
            var canAfford = (int)depot.company.state.money >= pendingStructure.prefab.cost;
            var outsideOK = true;
            var insideOK = true;

            // outsideOK fails for an inside-only structure on outside floor, and insideOK fails
            // for an outside-only structure on any other floor type; other validLocation values
            // pass both checks.
            if ((cell.floor.floorType == FloorType.outside && pendingStructure.prefab.validLocation == StructureValidLocation.Inside))
            {
                outsideOK = false;
            }

            if (cell.floor.floorType != FloorType.outside && pendingStructure.prefab.validLocation == StructureValidLocation.Outside)
            {
                insideOK = false;
            }

            var isValidPlacement = canBuild && canAfford && insideOK && outsideOK;

            if (isValidPlacement)
            {
                SetOutlineBehavior(OutlineBehavior.FillLight);
                pendingStructure.outline.color = (int)OutlineColor.White;
            }
            else
            {
                SetOutlineBehavior(OutlineBehavior.FillHeavy);
                pendingStructure.outline.color = (int)OutlineColor.Red;

                // Stamps and the error sound fire only on the pointer's first frame, with one
                // message chosen in the order afford, fit, inside, outside.
                if (pointer.isFirstFrame)
                {
                    if (!canAfford)
                    {
                        ShowBadStamp($"Can't afford!", cell.coords);
                    }
                    else if (!canBuild)
                    {
                        ShowBadStamp($"Can't fit here!", cell.coords);
                    }
                    else if (!insideOK)
                    {
                        ShowBadStamp($"Can't be inside!", cell.coords);
                    }
                    else if (!outsideOK)
                    {
                        ShowBadStamp($"Can't be outside!", cell.coords);
                    }

                    if (audioManager != null)
                    {
                        audioManager.Play("InvalidPlacement");
                    }
                }
            }

            if (isValidPlacement && pointer.isDragging && pendingStructure.isValid)
            {
                onTryBuild?.Invoke(pendingStructure);

                if (audioManager != null)
                {
                    audioManager.Play("PlaceStructure");
                }
            }

            if (VodeoInput.I.IsActionTriggered("RotateStructureCW") && pendingStructure.isValid)
            {
                // Rotation is a step counter that DepotGrid.GetQuaternion turns into the preview's
                // orientation; SetPendingStructure keeps the counter, so the next prefab starts
                // with the same rotation.
                pendingStructure.rotation += 1;
                pendingStructure.transform.rotation = DepotGrid.GetQuaternion(pendingStructure.rotation);

                if (audioManager != null)
                {
                    audioManager.Play("Rotate");
                }
            }

            if (pointer.isRightClick || VodeoInput.I.IsCancelButtonDown("Default"))
            {
                onCancelBuild?.Invoke();
            }
        }
        
        void UpdateGrabCursor(VodeoInput.GenericPointer pointer, Cell cell)
        {
            // The cursor is hidden at the start of each grab frame and shown again only over a
            // cell that can take the entity.
            gridCursor.SetActive(false);

            var hoverEntity = GetHoverEntity(pointer, true);

            // A hovered grabbable entity's cell replaces the grid cell under the pointer.
            if (hoverEntity != null && hoverEntity.cell != null)
            {
                cell = hoverEntity.cell;
            }

            // The outline is reset to white every frame and turned red below when the cell cannot
            // take the entity.
            grabEntity.outline.color = (int)OutlineColor.White;

            var isReleased = pointer.isClick && !grabbedThisFrame;

            // An unlocked grab lasts while the pointer drags; a locked grab lasts until a release
            // click.
            if (!isReleased && (pointer.isDragging || grabState == GrabState.Grabbing_Locked))
            {
                onGrabTick?.Invoke(grabEntity, pointer.screenPosition);

                if (cell != null)
                {
                    if (grabEntity is Worker)
                    {
                        if (selectedSlot != null && cell.slot != selectedSlot)
                        {
                            selectedSlot.Deselect();
                            selectedSlot = null;
                        }

                        if (cell.slot != null)
                        {
                            selectedSlot = cell.slot;
                            cell.slot.Select();
                        }
                    }

                    // Other entities need an unoccupied cell; a DepotObject instead asks the
                    // cell's top container with a zero offset.
                    var placeOK = !cell.isOccupied;

                    if (grabEntity is DepotObject depotObject)
                    {
                        placeOK = cell.GetTopContainer().CanAddObject(depotObject, Vector3Int.zero);
                    }

                    gridCursor.SetActive(placeOK);

                    if (!placeOK)
                    {
                        grabEntity.outline.color = (int)OutlineColor.Red;
                    }
                }
            }
            else
            {
                // The hovered cell becomes the drop cell before UngrabObject passes it to
                // onGrabEnd.
                if (cell != null)
                {
                    lastValidCell = cell;
                }

                if (selectedSlot != null)
                {
                    selectedSlot.Deselect();
                    selectedSlot = null;
                }

                UngrabObject();
                UnhighlightEntity();
            }

            grabbedThisFrame = false;
        }

        void UpdateDefaultCursor(VodeoInput.GenericPointer pointer, Cell cell)
        {
            var inBuildLayer = menu.layersMenu.isInBuildLayer;

            // inBuildLayer is passed as the mode flag, so inside the build layer any hover entity
            // counts and outside it only grabbable ones do.
            var hoverEntity = GetHoverEntity(pointer, inBuildLayer);

            // When the raycast finds nothing, the structure standing on the cell is used as the
            // hover entity.
            if (hoverEntity == null && cell != null && cell.structure != null)
            {
                hoverEntity = cell.structure;
            }

            HighlightEntity(hoverEntity);

            if (hoverEntity != null && hoverEntity.cell != null)
            {
                cell = hoverEntity.cell;
            }

            if (inBuildLayer)
            {
                // In the build layer the cursor is shown only over a cell with nothing
                // highlighted.
                gridCursor.SetActive(cell != null && highlightEntity == null);

                if (cell != null)
                {
                    if (pointer.isRightClick)
                    {
                        onDeleteCell?.Invoke(cell);
                    }

                    if (VodeoInput.I.IsActionTriggered("RotateStructureCW"))
                    {
                        onRotateCell?.Invoke(cell);
                    }
                }
            }
            else
            {
                gridCursor.SetActive(false);
            }

            // The Grabbing states are handled in UpdateGrabCursor, because isGrabbing routes those
            // frames there.
            if (highlightEntity != null && highlightEntity.isGrabbable)
            {
                switch (grabState)
                {
                    case GrabState.None:
                        if (pointer.isFirstFrame)
                        {
                            grabState = GrabState.Intent;
                        }

                        break;
                    case GrabState.Intent:
                        if (pointer.isDragging)
                        {
                            if (highlightEntity is IDepotGrabEntity grabEntity)
                            {
                                if (grabEntity.canGrab)
                                {
                                    // Example: with dragTime 0.5, a still press is grabbed once
                                    // its lifetime passes 0.5 seconds, or earlier if the pointer
                                    // moves.
                                    if (pointer.lifetime > dragTime || pointer.hasMoved)
                                    {
                                        GrabObject(grabEntity);
                                    }
                                }
                            }
                        }

                        break;
                    case GrabState.Grabbing:
                        break;
                    case GrabState.Grabbing_Locked:
                        break;
                }
            }
            else
            {
                // Hovering nothing grabbable drops any pending intent, so moving off the entity
                // cancels the press.
                grabState = GrabState.None;
            }
        }

        IDepotHoverEntity GetHoverEntity(VodeoInput.GenericPointer pointer, bool inDefaultDepotMode = true)
        {
            // When the depot disallows highlighting, hovering finds nothing, and both default
            // hover and grab-target lookup stop.
            if (!depot.canHighlight)
            {
                return null;
            }

            if (Physics.Raycast(
                depotCamera.camera.ScreenPointToRay(pointer.screenPosition),
                out RaycastHit hit,
                float.PositiveInfinity,
                selectionMask))
            {
                // The hit collider may belong to a child object, so the nearest HoverEntity on it
                // or its parents is used.
                var hoverEntity = hit.transform.gameObject.GetComponentInParent<HoverEntity>();

                if (inDefaultDepotMode)
                {
                    return hoverEntity;
                }
                
                if (hoverEntity == null || !hoverEntity.isGrabbable)
                {
                    return null;
                }

                return hoverEntity;
            }
            else
            {
                return null;
            }
        }

        public void GrabObject(IDepotGrabEntity entity, bool locked = false)
        {
            grabState = locked ? GrabState.Grabbing_Locked : GrabState.Grabbing;

            grabEntity = entity;

            HighlightEntity(grabEntity);

            // Worker grabs reveal the slots on every structure; UngrabObject hides them again.
            if (entity is Worker)
            {
                foreach (var s in Structure.allStructures)
                {
                    s.ShowSlots();
                }
            }

            grabbedThisFrame = true;

            onGrabStart?.Invoke(grabEntity, DepotCamera.I.GetCenter());
        }

        /// <summary>
        /// With invokeEnd false the grab ends without raising onGrabEnd.
        /// </summary>
        public void UngrabObject(bool invokeEnd = true)
        {
            grabState = GrabState.None;

            UnhighlightEntity();

            if (selectedSlot != null)
            {
                selectedSlot.Deselect();
                selectedSlot = null;
            }

            if (grabEntity is Worker)
            {
                foreach (var s in Structure.allStructures)
                {
                    s.HideSlots();
                }
            }

            if (invokeEnd)
            {
                onGrabEnd?.Invoke(grabEntity, lastValidCell);
            }

            grabEntity = null;
        }

        void HighlightEntity(IDepotHoverEntity entity)
        {
            // Re-highlighting the same entity does nothing, which keeps per-frame calls from
            // toggling its outline.
            if (highlightEntity == entity)
            {
                return;
            }

            UnhighlightEntity();

            if (entity == null)
            {
                return;
            }

            highlightEntity = entity;

            highlightEntity.outline.enabled = true;

            if (highlightEntity.isGrabbable)
            {
                // This relies on every grabbable hover entity also being an IDepotGrabEntity.
                var editEntity = highlightEntity as IDepotGrabEntity;

                highlightEntity.outline.color = (int)(editEntity.canGrab ? OutlineColor.White : OutlineColor.Red);

                // Grabbable entities get an outline only, white if they can be grabbed now and red
                // if not; other entities get a light fill, and structures also show their slots.
                SetOutlineBehavior(OutlineBehavior.Outline);
            }
            else
            {
                highlightEntity.outline.color = (int)OutlineColor.White;

                SetOutlineBehavior(OutlineBehavior.FillLight);

                if (highlightEntity is Structure structure)
                {
                    structure.ShowSlots();
                }
            }
        }

        void UnhighlightEntity()
        {
            if (highlightEntity == null)
            {
                return;
            }

            // Turning off the highlight also hides the slots that HighlightEntity showed on a
            // structure.
            try
            {
                highlightEntity.outline.enabled = false;
                if (highlightEntity is Structure structure)
                {
                    structure.HideSlots();
                }
            }
            catch( Exception e)
            {

            }

            highlightEntity = null;
        }

        void UpdateCamera()
        {
            // Rotation

            var rotatePressed = VodeoInput.I.IsActionOn("RotateCamera");

            var rotatePressedDown = VodeoInput.I.IsActionDown("RotateCamera");

            // While the action is held, the first frame sets the speed to plus or minus
            // rotMinSpeed by the input's sign, and the axis value then accelerates it.
            if (rotatePressed)
            {
                var rotVal = VodeoInput.I.GetActionFloat("RotateCamera");

                if (rotatePressedDown)
                {
                    rotSpeed = rotVal > 0 ? rotMinSpeed : -rotMinSpeed;
                }

                rotSpeed += rotVal * rotAccel * Time.unscaledDeltaTime;
            }
            else
            {
                if (VodeoInput.I.IsActionUp("RotateCamera"))
                {
                    forceSnap = VodeoInput.I.GetActionLifetime("RotateCamera") < rotSnapTimeThreshold;

                    if (forceSnap)
                    {
                        // Example: released at rotAngle 50 while turning positive, round(50/45)=1
                        // gives 45+45=90; released at 100 while turning negative, 2*45-45=45.
                        // Mathf.Sign returns 1 for zero speed.
                        snapToAngle = Mathf.Round(rotAngle / 45f) * 45f + 45 * Mathf.Sign(rotSpeed);
                    }
                }

                // After a short tap the easing runs on every un-pressed frame while rotSpeed also
                // decays toward zero.
                if (forceSnap)
                {
                    rotAngle = Mathf.Lerp(rotAngle, snapToAngle, Time.unscaledDeltaTime * rotSnap);
                }
                rotSpeed = Mathf.MoveTowards(rotSpeed, 0, rotDecel * Time.unscaledDeltaTime);
            }

            rotSpeed = Mathf.Clamp(rotSpeed, -rotMaxSpeed, rotMaxSpeed);

            rotAngle += rotSpeed;

            // The angle is negated about world up, so a growing rotAngle turns the yaw negative.
            depotCamera.transform.rotation = Quaternion.AngleAxis(-rotAngle, Vector3.up);

            // Movement

            var moveAction = VodeoInput.I.GetAction("Move");

            var moveDir = VodeoInput.I.GetActionVector("Move");
            
            if (PlatformState.isUsingGamepad)
            {
                // A gamepad sets velocity directly to half the maximum speed scaled by the stick,
                // with no ramp.
                camVel = moveDir * camMaxSpeed * 0.5f;
            }
            else
            {
                // On the press frame the speed starts at camMinSpeed times the axis magnitude and
                // then grows by camAccel per second. Pushing against existing motion first brakes
                // by camDecel, regardless of input size. Example: camMinSpeed 0.1, camAccel 1,
                // axis 1 at 60 fps gives 0.1 + 1/60, about 0.117, after the first frame.
                if(moveDir.y > 0f)
                {
                    var down = VodeoInput.I.IsActionDown(moveAction);
                    if (down) 
                    { 
                        camVel.y = camMinSpeed * Mathf.Abs(moveDir.y); 
                    }
                    if(camVel.y >= 0)
                    {
                        camVel.y += camAccel * Time.unscaledDeltaTime * Mathf.Abs(moveDir.y);
                    }
                    else
                    {
                        camVel.y += camDecel * Time.unscaledDeltaTime; 
                    }
                }
                else if(moveDir.y < 0f)
                {
                    if (VodeoInput.I.IsActionDown(moveAction)) { camVel.y = -camMinSpeed * Mathf.Abs(moveDir.y); }
                    if (camVel.y <= 0)
                    {
                        camVel.y -= camAccel * Time.unscaledDeltaTime * Mathf.Abs(moveDir.y);
                    }
                    else
                    {
                        camVel.y -= camDecel * Time.unscaledDeltaTime;
                    }
                }
                else
                {
                    // A released axis decays linearly to zero at camDecel per second.
                    camVel.y = Mathf.MoveTowards(camVel.y, 0, camDecel * Time.unscaledDeltaTime);
                }

                if (moveDir.x > 0f)
                {
                    if (VodeoInput.I.IsActionDown(moveAction)) { camVel.x = camMinSpeed * Mathf.Abs(moveDir.x); }
                    if (camVel.x >= 0)
                    {
                        camVel.x += camAccel * Time.unscaledDeltaTime * Mathf.Abs(moveDir.x);
                    }
                    else
                    {
                        camVel.x += camDecel * Time.unscaledDeltaTime;
                    }
                }
                else if (moveDir.x < 0f)
                {
                    if (VodeoInput.I.IsActionDown(moveAction)) { camVel.x = -camMinSpeed * Mathf.Abs(moveDir.x); }
                    if (camVel.x <= 0)
                    {
                        camVel.x -= camAccel * Time.unscaledDeltaTime * Mathf.Abs(moveDir.x);
                    }
                    else
                    {
                        camVel.x -= camDecel * Time.unscaledDeltaTime;
                    }
                }
                else
                {
                    camVel.x = Mathf.MoveTowards(camVel.x, 0, camDecel * Time.unscaledDeltaTime);
                }

                camVel.x = Mathf.Clamp(camVel.x, -camMaxSpeed, camMaxSpeed);
                camVel.y = Mathf.Clamp(camVel.y, -camMaxSpeed, camMaxSpeed);
            }

            // Both axes are projected onto the horizontal plane, so panning has no vertical
            // component.
            var camFwd = Vector3.ProjectOnPlane(depotCamera.camera.transform.forward, Vector3.up);
            var camRight = Vector3.ProjectOnPlane(depotCamera.camera.transform.right, Vector3.up);

            depotCamera.transform.position += camVel.x * camRight + camVel.y * camFwd;
        }

        public void SetPendingStructure(Structure prefab)
        {
            // The previous preview instance is destroyed first, so at most one preview exists.
            if (pendingStructure.gameObject != null)
            {
                Destroy(pendingStructure.gameObject);
            }

            pendingStructure.prefab = prefab;

            if (prefab != null)
            {
                // The preview is parented to the grid cursor with local placement, so it follows
                // the cursor's snapped position.
                pendingStructure.gameObject = Instantiate(prefab.gameObject, gridCursor.transform, false);
                pendingStructure.transform.rotation = DepotGrid.GetQuaternion(pendingStructure.rotation);

                // The preview is moved to the IgnoreRaycast layer, keeping it out of raycasts that
                // skip that layer.
                VoHelp.SetLayerRecursive(pendingStructure.gameObject, (int)GameLayer.IgnoreRaycast);

                var outline = pendingStructure.outline;

                // The prefab may have no outline; the outline is enabled only when one is present.
                if (outline)
                {
                    outline.enabled = true;
                }

                foreach (var s in Structure.allStructures)
                {
                    s.ShowSlots();
                }
            }
            else
            {
                foreach (var s in Structure.allStructures)
                {
                    s.HideSlots();
                }
            }
        }

        public void SetOutlineBehavior(OutlineBehavior behavior)
        {
            // A single OutlineEffect on the depot camera drives every outline, so this call
            // changes how all outlined objects render.
            var effect = depotCamera.camera.GetComponent<OutlineEffect>();

            switch (behavior)
            {
                case OutlineBehavior.Outline:
                    effect.lineThickness = 1f;
                    effect.fillAmount = 0f;
                    break;
                case OutlineBehavior.FillLight:
                    effect.lineThickness = 0f;
                    effect.fillAmount = 0.05f;
                    break;
                case OutlineBehavior.FillHeavy:
                    effect.lineThickness = 0f;
                    effect.fillAmount = 0.15f;
                    break;
            }
        }

        public void ShowStamp(string text, Vector3Int coords)
        {
            ShowStampInternal(text, coords, goodStampColor);
        }

        public void ShowWarningStamp(string text, Vector3Int coords)
        {
            ShowStampInternal(text, coords, warningStampColor);
        }

        public void ShowBadStamp(string text, Vector3Int coords)
        {
            ShowStampInternal(text, coords, badStampColor);
        }

        void ShowStampInternal(string text, Vector3Int coords, Color color)
        {
            var world = grid.CoordsToWorld(coords);
            // The depot camera is passed for both camera arguments.
            TextStampManager.I.Stamp(text, color, world, stampInfo, depotCamera.camera, depotCamera.camera);
        }
    }
}
