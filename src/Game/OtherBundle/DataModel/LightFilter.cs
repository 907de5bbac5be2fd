/*
 * Turns a given GameObject into a sprite light. It adds a SpriteRenderer with the shared light
 * material and the named sprite, and moves the object to the SpriteLights layer.
 */
using Game.GameBundle.Map;
using Prime31;
using System;
using UnityEngine;

namespace Game.OtherBundle.DataModel {
	public class LightFilter {

		private GameObject mObject;
		private SpriteRenderer mRenderer;

		public LightFilter(GameObject light, string sprite, LightConfig lightConfig = null) {
			mObject = light;
			mRenderer = mObject.AddComponent<SpriteRenderer>();
			
			mRenderer.material = Service.MaterialResource.Instance.GetSpriteLightMaterial();
			mRenderer.sprite = Service.UIResource.Instance.GetInterfaceSprite(sprite);
			mObject.layer = LayerMask.NameToLayer("SpriteLights");

			// With a config, a SpriteLightColorCycler is added and the config's wave function,
			// offset, amplitude, phase and Frequencey values are copied onto it. Without one, no
			// cycler is attached and the color stays as set through the color property.
			if (lightConfig != null) {
				SpriteLightColorCycler cycler = mObject.AddComponent<SpriteLightColorCycler>();
				cycler.waveFunction = lightConfig.WaveFunction;
				cycler.offset = lightConfig.Offset;
				cycler.amplitude = lightConfig.Amplitude;
				cycler.phase = lightConfig.Phase;
				cycler.frequency = lightConfig.Frequencey;
			}
		}

		public GameObject Object {
			get {
				return mObject;
			}
		}

		public Transform transform {
			get {
				return mObject.transform;
			}
		}
		
		public Color color {
			get {
				return mRenderer.color;
			}
			set {
				mRenderer.color = value;
			}
		}
	}
}
