/*
 * Moves the scene camera to frame a point, a set of components or a set of model files. The three
 * public zoom methods each hand their work to RestartAsync on the one shared m_zoomTask. Cancel
 * and CancelAsync act on that same task, and ZoomTask exposes it. Each zoom reduces its targets to
 * one Bounds (via GetBounds), derives a camera position and look direction, and passes them to
 * ZoomAsync. ZoomAsync runs on the engine loop and eases the player position and the player and
 * camera rotations through the camera mediator frame by frame. It then snaps the rotations and
 * places the camera at the exact target position.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using Stride.Engine;
using Cyritor.Classes;
using Cyritor.DataObjects.Mapped;
using Cyritor.Engine.Helper;
using Cyritor.Interfaces;
using Cyritor.Interfaces.Mediators;
using Cyritor.Rendering;
using Cyritor.Shared;
using Cyritor.Shared.NonDtoTypes;
using BoundingBox = Stride.Core.Mathematics.BoundingBox;

namespace Cyritor.Services;
internal class ZoomService : IZoomService
{
	#region Fields
	/// <summary>
	/// Squared thresholds avoid square roots in the frame loops. The final phase stops once the
	/// player is within 0.005 units (0.000025 = 0.005²). The quick approach phase only runs when
	/// the player starts more than 10 units away (100 = 10²).
	/// </summary>
	private const float ZOOM_SPEED = 10f; private const float ZOOM_DISTANCE_THRESHOLD_SQUARED = 0.000025f; private const float ZOOM_ANGLE_THRESHOLD = 0.1f; private const float MIN_NICE_ZOOM_DISTANCE_SQUARED = 100; // the inner tolerance zone
	/// <summary>
	/// 0.64 is 0.8², so the quick approach phase ends once the remaining distance has dropped to
	/// about 80 % of where it started.
	/// </summary>
	private const float NICE_ZOOM_DISTANCE_PERCENTAGE_SQUARED = 0.64000005f; // Must NOT match with ZOOM_DISTANCE_THRESHOLD_SQUARED or MIN_NICE_ZOOM_DISTANCE_SQUARED
	private const float ZOOM_FACTOR = 0.9f; // Magic factor or the view itself goes beyond the bounds of the building
	private const float ORTHOGRAPHIC_ZOOM_FACTOR = 1.35f; // If given factor 1.0f, shows the whole building + neighbours

	/// <summary>
	/// Points mostly along -Z and slightly downward; ZoomToBoundsToNorthSideAsync and
	/// ZoomToBoundsAsync use it as the default viewing direction.
	/// </summary>
	public static readonly Vector3 DIRECTION_TO_NORTH = Vector3.Normalize(new Vector3(0f, -.2f, -1f));

	private readonly IVisualNodeService m_visualNodeService; private readonly IEngineService m_engineService;
	private readonly ICameraService m_cameraMediator; private readonly CancellableTask m_zoomTask;
	#endregion


	#region Constructor
	public ZoomService(ICameraService cameraMediator, IVisualNodeService visualNodeService, IEngineService engineService)
	{
		m_engineService = engineService;
		m_visualNodeService = visualNodeService;
		m_cameraMediator = cameraMediator;
		m_zoomTask = new();
	}
	#endregion



	#region Properties
	public Task ZoomTask => m_zoomTask.Task;
	#endregion

	#region Methods
	public void Cancel()
	{
		// Skipping the call when the task has already completed avoids cancelling work that is no
		// longer running.
		if (!m_zoomTask.Task.IsCompleted)
		{
			m_zoomTask.Cancel(); Log.Debug("Zoom canceled without awaiting zoom task");
		}
	}
	public async Task CancelAsync()
	{
		if (!m_zoomTask.Task.IsCompleted)
		{
			await m_zoomTask.CancelAsync(); Log.Debug("Zoom canceled and task was awaited");
		}
	}

	/// <summary>
	/// Rotates the offset from targetPos to pos about axis by angle (radians), then scales the
	/// rotated offset by distMultiplier. A multiplier below 1 moves the point closer to the target.
	/// Also returns the quaternion so callers can turn a matching look direction by the same
	/// rotation.
	/// </summary>
	private static (Quaternion Rot, Vector3 Pos) RotateAroundAndZoom(Vector3 pos, Vector3 targetPos, Vector3 axis, float angle, float distMultiplier)
	{
		Quaternion rot = Quaternion.CreateFromAxisAngle(axis, angle);
		Vector3 dir = Vector3.Transform(pos - targetPos, rot);
		return (rot, targetPos + dir * distMultiplier);
	}

	public async Task ZoomToPositionAsync(Vector3 position, Vector3 lookDirection, CameraType cameraType, double cameraFactor = 1)
	{
		await m_zoomTask.RestartAsync(
		async token =>
		{
			// The mode is set before ZoomAsync because ZoomAsync branches on
			// m_cameraMediator.CameraType.
			m_cameraMediator.SetCameraMode(cameraType);
			await ZoomAsync(position, lookDirection, token, cameraFactor);
		}
	);
	}

	public async Task ZoomToComponentsAsync(Bounds buildingBounds, ICollection<string> ids, CancellationToken userToken = default)
	{
		await m_zoomTask.RestartAsync(
			async token =>
			{
				token.ThrowIfCancellationRequested();
				// Ids without a solid are dropped. If none remain, nothing moves and only a
				// warning is logged.
				var meshesToLookAt = ids.Select(id => m_visualNodeService.GetSolid(id))
					.Where(s => s is not null)
					.ToArray();
				var targetBounds = meshesToLookAt.Select(e => e.Get<BatchComponent>().BoundingBox).ToArray();
				var colliders = meshesToLookAt.Select(e => e.Get<PhysicsComponent>()).Where(e => e is not null).ToArray();

				if (targetBounds.Length == 0)
				{
					Log.Warning($"it should be zoom to {ids.Count} elements given by id, but there are no meshes we can zoom to");
					return;
				}
				token.ThrowIfCancellationRequested();
				// The early return above guarantees at least one box here; GetBounds calls Min and
				// Max, which throw on an empty sequence.
				var calculatedBounds = GetBounds(targetBounds);

				await ZoomToBoundsAsync(buildingBounds, calculatedBounds, colliders, token);
			}, userToken);
	}

	public async Task ZoomToModels(IEnumerable<ModelFile> modelFiles)
	{
		await m_zoomTask.RestartAsync(
			async token =>
			{
				if (modelFiles is null)
				{
					return;
				}

				// An empty collection also returns early, for the same reason as in
				// ZoomToComponentsAsync.
				var boundsArray = modelFiles.Select(m => m.Bounds).ToArray();
				if (boundsArray.Length == 0)
				{
					return;
				}
				var calculatedBounds = GetBounds(boundsArray);
				// The merged bounds go to the mediator, and perspective mode is forced before
				// ZoomAsync reads the camera type.
				m_cameraMediator.SetBounds(calculatedBounds);
				m_cameraMediator.SetCameraMode(CameraType.Perspective);
				await ZoomToBoundsToNorthSideAsync(calculatedBounds, token);
			});
	}

	/// <summary>
	/// It will zoom to the objects from outside of the building bounds,
	/// looking along the direction from the building center to the target
	/// </summary>
	/// <param name="buildingBounds"></param>
	/// <param name="targetBounds"></param>
	/// <param name="colliders"></param>
	/// <param name="token"></param>
	/// <returns></returns>
	private async Task ZoomToBoundsAsync(Bounds buildingBounds, Bounds targetBounds,
		IEnumerable<PhysicsComponent> colliders, CancellationToken token)
	{
		//Step1: direction from building center to target; calculate position; zoom;
		var centerVector = targetBounds.Center - buildingBounds.Center;
		// When the target centre nearly coincides with the building centre (squared length ≤
		// 0.001), the current camera normal is used as the direction instead.
		centerVector = centerVector.LengthSquared() > 0.001f ? Vector3.Normalize(centerVector) : m_cameraMediator.GetCameraNormalNumerics(); //we need a direction

		// If centerVector is vertical, X and Z are both zero, so the horizontal part of the north
		// direction is used instead.
		var horizontalVector = new Vector2(centerVector.X, centerVector.Z);
		if (horizontalVector.LengthSquared() == 0f)
		{
			horizontalVector = new Vector2(DIRECTION_TO_NORTH.X, DIRECTION_TO_NORTH.Z);
		}
		var viewNormal = Vector2.Normalize(horizontalVector);
		// The ray test runs in the XZ plane (Vector2.Y holds Z). Example: target centre (10,0,0),
		// building spanning -20..20 on X and Z. viewNormal is (1,0), the ray starts inside the
		// box, so t = 10 and viewPosFactor = 1.1·10·(1,0) = (11,0).
		var targetSceneOriginPoint = new Vector2(targetBounds.Center.X, targetBounds.Center.Z);
		var buildingMin = new Vector2(buildingBounds.MinX, buildingBounds.MinZ);
		var buildingMax = new Vector2(buildingBounds.MaxX, buildingBounds.MaxZ);
		float t; var viewPosFactor =
			IntersectRayAABB(targetSceneOriginPoint, viewNormal, buildingMin, buildingMax, out t)
			//we can ignore the other factor since we know, that we are outside the bounding box
			? 1.1f * t * viewNormal
			//if we have no ray hit, we ignore the multiplier and take the biggest building side
			: MathF.Max(MathF.Max(buildingBounds.Size.X, buildingBounds.Size.Y), buildingBounds.Size.Z) * viewNormal;
		// The height is set equal to the horizontal offset, which gives a 45° downward view. In
		// the example above, viewDirection = (11, 11, 0).
		var viewDirection = new Vector3(viewPosFactor.X, viewPosFactor.Length(), viewPosFactor.Y);

		var minFov = GetMinimumFieldOfView();

		var biggestBoundSide = MathF.Max(MathF.Max(targetBounds.Size.X, targetBounds.Size.Y), targetBounds.Size.Z);

		var tangent = (float)Math.Tan(Math.PI / 180 * minFov * 0.5);
		// This is the distance at which a cube of side biggestBoundSide fills the narrower field
		// of view, shortened by ZOOM_FACTOR. Example: side 4 and minFov 60° give tan 30° ≈ 0.577
		// and distance ≈ 4·0.9/0.577 ≈ 6.24.
		var distance = biggestBoundSide * (ZOOM_FACTOR / tangent);

		// The offset is only lengthened, never shortened. In the example, its length of about 15.6
		// already exceeds 6.24, so the camera ends at (21, 11, 0) looking back at the target
		// centre.
		if (viewDirection.LengthSquared() < distance * distance)
		{
			viewDirection = Vector3.Normalize(viewDirection) * distance;
		}
		var posVec = targetBounds.Center + viewDirection;
		var dirVec = Vector3.Normalize(targetBounds.Center - posVec);

		await ZoomAsync(posVec, dirVec, token);
	}

	private async Task ZoomToBoundsToNorthSideAsync(Bounds bounds, CancellationToken token)
	{
		var minFov = GetMinimumFieldOfView();
		var biggestBoundSide = MathF.Max(MathF.Max(bounds.Size.X, bounds.Size.Y), bounds.Size.Z);
		var direction = DIRECTION_TO_NORTH;
		var distance = biggestBoundSide * ZOOM_FACTOR / (float)Math.Tan(Math.PI / 180 * minFov * 0.5);
		// The camera is placed behind the centre against DIRECTION_TO_NORTH. That puts it above
		// the centre on +Z, looking slightly downward toward -Z.
		var position = bounds.Center - direction * distance;

		await ZoomAsync(position, direction, token);
	}

	/// <summary>
	/// Merges the boxes into one axis-aligned box enclosing all of them; the input must not be
	/// empty.
	/// </summary>
	private Bounds GetBounds(IReadOnlyCollection<Bounds> bounds)
	{
		var minX = bounds.Min(b => b.MinX);
		var minY = bounds.Min(b => b.MinY);
		var minZ = bounds.Min(b => b.MinZ);
		var maxX = bounds.Max(b => b.MaxX);
		var maxY = bounds.Max(b => b.MaxY);
		var maxZ = bounds.Max(b => b.MaxZ);
		return new Bounds(minX, minY, minZ, maxX, maxY, maxZ);
	}

	private Bounds GetBounds(IReadOnlyCollection<BoundingBox> bounds)
	{
		var minimums = bounds.Select(b => b.Minimum).ToArray();
		var maximums = bounds.Select(b => b.Maximum).ToArray();
		var minX = minimums.Min(m => m.X);
		var minY = minimums.Min(m => m.Y);
		var minZ = minimums.Min(m => m.Z);
		var maxX = maximums.Max(m => m.X);
		var maxY = maximums.Max(m => m.Y);
		var maxZ = maximums.Max(m => m.Z);
		return new Bounds(minX, minY, minZ, maxX, maxY, maxZ);
	}

	private Bounds GetBounds(BoundingBox bound)
	{
		return new Bounds(bound.Minimum.X, bound.Minimum.Y, bound.Minimum.Z, bound.Maximum.X, bound.Maximum.Y, bound.Maximum.Z);
	}

	private async Task<float> LerpCameraAndPlayerAsync(IEngine engine, Stride.Core.Mathematics.Vector3 playerPosition,
		Stride.Core.Mathematics.Quaternion playerRotation, Stride.Core.Mathematics.Quaternion cameraRotation)
	{
		// The fraction of the remaining gap covered this frame scales with frame time and is
		// capped at 1. At 60 fps, amount ≈ 10·0.0167 ≈ 0.17, so each frame closes about a sixth of
		// the gap.
		var amount = Math.Min(ZOOM_SPEED * (float)engine.Elapsed.TotalSeconds, 1f);
		m_cameraMediator.SetPlayerPosition(Stride.Core.Mathematics.Vector3.Lerp(m_cameraMediator.GetPlayerPosition(), playerPosition, amount));
		m_cameraMediator.SetPlayerRotation(Stride.Core.Mathematics.Quaternion.Lerp(m_cameraMediator.GetPlayerRotation(), playerRotation, amount));
		m_cameraMediator.SetCameraRotation(Stride.Core.Mathematics.Quaternion.Lerp(m_cameraMediator.GetCameraRotation(), cameraRotation, amount));
		await engine.NextFrameAsync();
		// The squared distance is measured after NextFrameAsync, so callers test the state
		// actually rendered this frame.
		return (playerPosition - m_cameraMediator.GetPlayerPosition()).LengthSquared();
	}

	private float GetMinimumFieldOfView()
	{
		var verticalFieldOfView = m_cameraMediator.GetVerticalFieldOfView();
		// The horizontal value is approximated as vertical × aspect ratio. With 60° and 16:9 that
		// gives about 106.7°, so 60° is returned; for a portrait viewport (aspect < 1) the
		// horizontal value wins.
		var horizontalFieldOfView = m_cameraMediator.GetVerticalFieldOfView() * m_cameraMediator.GetAspectRatio();
		return Math.Min(verticalFieldOfView, horizontalFieldOfView);
	}

	/// <summary>
	/// Slab test against a 2D box. A zero direction component turns its inverse into infinity, and
	/// that axis's t values become ±infinity. The function returns true when the overlap of the two
	/// slab intervals is non-empty.
	/// </summary>
	private static bool IntersectRayAABB(Vector2 rayOrigin, Vector2 rayDirection, Vector2 min, Vector2 max, out float t)
	{
		var invDir = new Vector2
		{
			X = 1f / rayDirection.X,
			Y = 1f / rayDirection.Y
		};

		var t1 = (min.X - rayOrigin.X) * invDir.X;
		var t2 = (max.X - rayOrigin.X) * invDir.X;
		var tmin = Math.Min(t1, t2);
		var tmax = Math.Max(t1, t2);

		var t3 = (min.Y - rayOrigin.Y) * invDir.Y;
		var t4 = (max.Y - rayOrigin.Y) * invDir.Y;
		tmin = Math.Max(tmin, Math.Min(t3, t4));
		tmax = Math.Min(tmax, Math.Max(t3, t4));

		// A negative tmin means the origin lies inside the box, so the exit distance tmax is
		// reported instead of the entry distance.
		t = tmin < 0 ?
			// ray starts inside the bounding box
			tmax :
			// ray starts outside the bounding box
			tmin;

		return tmax >= tmin;
	}

	private async Task ZoomAsync(Vector3 position, Vector3 lookDirection, CancellationToken token, double? cameraFactor = null)
	{
		// A zero look direction cannot be normalised into a rotation, so the call does nothing.
		if (lookDirection == Vector3.Zero)
		{
			return;
		}

		//if cameramode == orthographic we need special values;
		if (m_cameraMediator.CameraType == CameraType.Orthogonal && cameraFactor.HasValue)
		{
			// Only callers passing cameraFactor change the orthographic size, e.g. 2 gives 2.7.
			// The bounds-based zooms pass none and keep the current size.
			m_cameraMediator.SetOrthographicSize((float)(cameraFactor * ORTHOGRAPHIC_ZOOM_FACTOR)!);
		}

		var targetPosition = new Stride.Core.Mathematics.Vector3(position.X, position.Y, position.Z);
		// GetYawPitch is fed the vector pointing from the target back toward the camera, so
		// lookDirection is negated here.
		var normalCameraBehindPlayer = Stride.Core.Mathematics.Vector3.Normalize(new Stride.Core.Mathematics.Vector3(-lookDirection.X, -lookDirection.Y, -lookDirection.Z));
		// The player is offset by the camera's relative position, so that moving the player lands
		// the camera on targetPosition.
		var targetPlayerPosition = targetPosition - m_cameraMediator.GetRelativeCameraPosition();


		GeometryHelper.GetYawPitch(normalCameraBehindPlayer, out var targetPlayerRotation, out var targetCameraRotation);
		var currentDistanceSquared = (targetPlayerPosition - m_cameraMediator.GetPlayerPosition()).LengthSquared();
		if (token.IsCancellationRequested)
		{
			return;
		}

		await m_engineService.StartExecuteAsync(async engine =>
		{
			if (token.IsCancellationRequested)
			{
				return;
			}

			// Only perspective mode animates; orthographic mode skips to the snap below.
			if (m_cameraMediator.CameraType == CameraType.Perspective)
			{
				if (currentDistanceSquared > MIN_NICE_ZOOM_DISTANCE_SQUARED)
				{
					// Normalize(current − target) is the behind-the-player vector for looking at
					// the target. During the approach phase the view therefore faces the
					// destination rather than the final look direction.
					GeometryHelper.GetYawPitch
					(
						Stride.Core.Mathematics.Vector3.Normalize(m_cameraMediator.GetPlayerPosition() - targetPlayerPosition),
						out var movePlayerRotation, out var moveCameraRotation
					);

					var niceZoomDistanceSquared = currentDistanceSquared * NICE_ZOOM_DISTANCE_PERCENTAGE_SQUARED;
					while (currentDistanceSquared > MIN_NICE_ZOOM_DISTANCE_SQUARED && currentDistanceSquared > niceZoomDistanceSquared)
					{
						if (token.IsCancellationRequested)
						{
							return;
						}
						currentDistanceSquared = await LerpCameraAndPlayerAsync(engine, targetPlayerPosition,
							movePlayerRotation, moveCameraRotation);
					}
				}

				// Starting both angles at MaxValue forces at least one easing frame, even when the
				// player already sits on the target.
				var angleBetweenPlayer = float.MaxValue;
				var angleBetweenCamera = float.MaxValue;

				while (currentDistanceSquared > ZOOM_DISTANCE_THRESHOLD_SQUARED
					   || angleBetweenPlayer > ZOOM_ANGLE_THRESHOLD
					   || angleBetweenCamera > ZOOM_ANGLE_THRESHOLD)
				{
					if (token.IsCancellationRequested)
					{
						return;
					}

					currentDistanceSquared = await LerpCameraAndPlayerAsync(engine, targetPlayerPosition,
						targetPlayerRotation, targetCameraRotation);
					angleBetweenPlayer = GeometryHelper.AngleBetween(targetPlayerRotation, m_cameraMediator.GetPlayerRotation());
					angleBetweenCamera = GeometryHelper.AngleBetween(targetCameraRotation, m_cameraMediator.GetCameraRotation());
				}
			}

			// The loop can end just inside the thresholds, so the exact target rotations are
			// written before the camera position is set.
			m_cameraMediator.SetPlayerRotation(targetPlayerRotation);
			m_cameraMediator.SetCameraRotation(targetCameraRotation);

			if (m_cameraMediator.CameraType == CameraType.Orthogonal)
			{
				// In orthographic mode one frame passes with the new rotation before the absolute
				// position is applied.
				await engine.NextFrameAsync();
			}

			m_cameraMediator.SetAbsolutCameraPosition(targetPosition);
		});
	}

	private void CorrectViewOnTargetIfBlocked(ref Vector3 viewPosition, ref Vector3 viewDirection, Vector3 targetOriginPoint, IEnumerable<PhysicsComponent> collidersToIgnore, CancellationToken token)
	{
		// Searches for an unblocked viewpoint around targetOriginPoint, ignoring the given
		// colliders. On success it rewrites viewPosition and viewDirection through ref; otherwise
		// both stay unchanged.
		var colliderIdsToIgnore = collidersToIgnore.Select(c => c.Id).ToHashSet();
		var hasHit = m_engineService.IsViewBlocked(targetOriginPoint, viewPosition, colliderIdsToIgnore);
		if (!hasHit)
		{
			return;
		}

		// 360° Rotation
		for (int i = 1; i < 4 && hasHit; i++) //zoom loop
		{
			token.ThrowIfCancellationRequested();
			// i runs 1..3, so the distance multiplier is 0.875, 0.75, then 0.625, moving closer on
			// each pass.
			var zoom = (8-i)/8f;
			//We want an filled with issueless overall area, when playing with the orbit camera.
			//Based on this high density, we want to avoid that the orbit camera flickers dramatically
			for (int j = 0; j < 8 && hasHit; j++) //Y-rotation loop
			{
				token.ThrowIfCancellationRequested();
				var shift = j < 4 ? 0.0f : 0.25f;

				// For j = 0..3 the angles are 0, π/2, π and 3π/2. For j = 4..7 the 0.25π shift
				// gives π/4, 3π/4, 5π/4 and 7π/4.
				var (rotation, position) = RotateAroundAndZoom(viewPosition, targetOriginPoint, Vector3.UnitY, (float)((j % 4 * 0.5f + shift) * Math.PI), zoom);
				var direction = Vector3.Transform(viewDirection, rotation);

				hasHit = m_engineService.IsViewBlocked(targetOriginPoint, position, colliderIdsToIgnore);
				if (!hasHit)
				{
					viewPosition = position; viewDirection = direction; return;
				}
			}
			for (int j = 0; j < 8 && hasHit; j++) //Y-rotate again
			{
				token.ThrowIfCancellationRequested();
				var shift = j < 4 ? 0.0f : 0.25f;
				var (yRotation, yPosition) = RotateAroundAndZoom(viewPosition, targetOriginPoint, Vector3.UnitY, (float)(j * (0.25f+shift) * Math.PI), zoom);
				var yDirection = Vector3.Transform(viewDirection, yRotation);

				// Horizontal axis perpendicular to the rotated view, used to tilt the viewpoint up
				// and down.
				var xAxis = Vector3.Cross(Vector3.UnitY, yDirection);
				xAxis = Vector3.Normalize(xAxis);

				for (int k = 1; k < 7 && hasHit; k++) //X-rotation loop
				{
					token.ThrowIfCancellationRequested();
					// k = 1..6 tilts by π/8 steps up to 3π/4, first one way and then the other.
					// The first clear position stops both loops.
					hasHit = TryRotationCorrection(ref yPosition, ref yDirection, targetOriginPoint, xAxis, (float)(k * .125f * Math.PI), zoom, colliderIdsToIgnore);
				}
				for (int k = 1; k < 7 && hasHit; k++) //X-rotation loop; other direction
				{
					token.ThrowIfCancellationRequested();
					hasHit = TryRotationCorrection(ref yPosition, ref yDirection, targetOriginPoint, xAxis, (float)(k * -.125f * Math.PI), zoom, colliderIdsToIgnore);
				}
				if (!hasHit)
				{
					viewPosition = yPosition; viewDirection = yDirection; return;
				}
			}
		}
	}

	private bool TryRotationCorrection(ref Vector3 pos, ref Vector3 dir, Vector3 targetPos, Vector3 axis, float angle, float distMultiplier, HashSet<Guid> colliderIdsToIgnore)
	{
		var (rotation, position) = RotateAroundAndZoom(pos, targetPos, axis, angle, distMultiplier);
		var hasHit = m_engineService.IsViewBlocked(targetPos, position, colliderIdsToIgnore);
		if (!hasHit)
		{
			// Position and direction are only updated when the rotated viewpoint is not blocked,
			// so a failed attempt leaves the caller's values untouched.
			pos = position; dir = Vector3.Transform(dir, rotation);
		}
		return hasHit;
	}
	#endregion
}
