/*
 * Caches materials by colour and specular flag. It also pools disabled solid and wireframe entity
 * pairs keyed by shape id and transform, so a node with the same shape and transform can take a
 * built pair instead of creating one. RecycleShape puts pairs in, PopCachedShape takes one out,
 * and ClearShapeCacheAsync hands every pooled entity to the engine for removal.
 */
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using Cyritor.Helper;
using Cyritor.Interfaces;
using Cyritor.DataObjects.Mapped;
using Cyritor.Classes.Engine;

using Stride.Core;
using Stride.Core.Mathematics;
using Stride.Engine;
using Stride.Rendering;
using System.Numerics;

namespace Cyritor.Services
{
    internal class ModelCacheService : IModelCacheService
    {
        private struct MaterialKey
        {
            public Stride.Core.Mathematics.Color4 Color;

            public bool Specular;

            /// <summary>
            /// Colours must match exactly for a hit; XOR of both hashes keeps equal keys hashing
            /// alike.
            /// </summary>
            public override int GetHashCode() => Color.GetHashCode() ^ Specular.GetHashCode();

            public override bool Equals(object? obj)
            {
                if(obj is MaterialKey key)
                {
                    return key.Color == Color && key.Specular == Specular;
                }

                return false;
            }
        }

        private struct ShapeKey
        {
            public string ShapeId;
            public Matrix4x4 Transform;

            /// <summary>
            /// A pooled pair is reused only for the same shape id placed with an identical matrix.
            /// </summary>
            public override int GetHashCode() => HashCode.Combine(ShapeId, Transform);

            public override bool Equals(object? obj)
            {
                if (obj is ShapeKey key)
                {
                    return key.ShapeId == ShapeId && key.Transform == Transform;
                }

                return false;
            }
        }

        public IReadOnlyCollection<Material> Materials => (IReadOnlyCollection<Material>)m_materialCache.Values;

        private readonly IEngineService m_engineService;

        private readonly ConcurrentDictionary<MaterialKey, Material> m_materialCache = [];
        private readonly ConcurrentDictionary<ShapeKey, ConcurrentBag<(Entity solid, Entity wireframe)>> m_shapeCache = [];

        public ModelCacheService(IEngineService engineService)
        {
            m_engineService = engineService;
        }

        public Material GetMaterialCached(Stride.Core.Mathematics.Color4 color, bool specular = true)
        {
            var key = new MaterialKey
            {
                Color = color,
                Specular = specular
            };

            // Under concurrent calls for one key the factory may run more than once, but only one
            // material is stored and returned.
            var material = m_materialCache.GetOrAdd(key,
                k =>
                {
                    return MaterialHelper.CreateSectionAwareMaterial(
                        m_engineService.GraphicsDevice,
                        color,
                        specular
                    );
                });

            return material;
        }

        public void ClearMaterialCache()
        {
            m_materialCache.Clear();
        }

        /// <summary>
        /// removes all cached shapes from the engine
        /// </summary>
        public async Task ClearShapeCacheAsync()
        {
            List<Entity> entities = [];

            // Bags are copied out and the dictionary cleared first, so later pops miss instead of
            // taking an entity queued for removal.
            var bags = m_shapeCache.Values.ToArray();

            m_shapeCache.Clear();

            foreach (var bag in bags)
            {
                foreach(var item in bag)
                {
                    entities.Add(item.solid);
                    entities.Add(item.wireframe);
                }

                bag.Clear();
            }
            
            // recycle gpu model previously cached models
            await m_engineService.RemoveComponentsAsync(entities);
        }

        public bool PopCachedShape(Node node, [NotNullWhen(true)] out Entity? solid, [NotNullWhen(true)] out Entity? wireframe)
        {
            var key = new ShapeKey
            {
                ShapeId = node.ShapeId!,
                Transform = node.Transform
            };

            // Takes any one pooled pair; false with both outs null when the key is absent or its
            // bag is empty.
            if(m_shapeCache.TryGetValue(key, out var bag) && bag.TryTake(out var model))
            {
                solid = model.solid;
                wireframe = model.wireframe;
                return true;
            }

            solid = null;
            wireframe = null;
            return false;
        }

        public void RecycleShape(Node node, Entity? solid, Entity? wireframe)
        {
            // Both entities are disabled before any check, so even a partial pair is switched off
            // although it is not pooled.
            if(solid is not null)
            {
                solid.EnableAll(false, false);
            }

            if(wireframe is not null)
            {
                wireframe.EnableAll(false, false);
            }

            // A reused solid starts without a SelectableComponent.
            solid?.Remove<SelectableComponent>();

            if(solid is null || wireframe is null)
            {
                return;
            }

            var key = new ShapeKey
            {
                ShapeId = node.ShapeId!,
                Transform = node.Transform
            };

            // Creates an empty bag on a key's first use; several pairs can pool under one key.
            var bag = m_shapeCache.GetOrAdd(key, (k) =>
            {
                return [];
            });

            bag.Add((solid, wireframe));
        }
    }
}
