using System;
using UnityEngine;

namespace App {
	/// <summary>
	/// After a 5 s warm-up, takes one smoothed FPS sample per frame for 20 frames. It then averages
	/// them, raises LowFPS if the average is below the threshold, and disables itself.
	/// </summary>
	public class FPSSampler : MonoBehaviour {
		public float averageFPSTreshold; //ładowane z assetu
		[NonSerialized] public float averageFPS = 0;
		private float fpsDeltaTime = 0f;
		private int sampleFPSValuesKey = 0;
		private bool sampleFPS = true;
		private float[] sampleFPSValues = new float[20];
		private float sampleFPSDelay = 5f; //zaczynamy od pięciu sekund

		/// <summary>
		/// Resets the state so re-enabling starts a new measurement; the new run overwrites the old
		/// samples.
		/// </summary>
		private void OnEnable() {
			Debug.Log("FPS on enable");
			fpsDeltaTime = 0f;
			sampleFPSValuesKey = 0;
			sampleFPS = true;
			sampleFPSDelay = 5f;
		}

		void Update(){
			float fps = 0f;

			//rozpocznij pomiar fps
			if(sampleFPS == true){
				sampleFPSDelay -= Time.deltaTime;
				// Exponential smoothing with factor 0.1. For example, a smoothed 0.020 s and a
				// 0.030 s frame give 0.021 s, which is about 47.6 FPS.
				fpsDeltaTime += (Time.deltaTime - fpsDeltaTime) * 0.1f;
				fps = 1.0f / fpsDeltaTime;
			}

			//jeśli minęło odpowiednio dużo czasu try zacząć sumować posczególne FPS
			if(sampleFPS == true && sampleFPSDelay <= 0f){
				if(sampleFPSValuesKey < sampleFPSValues.Length){//nie doszliśmy do konca tablicy ?
					sampleFPSValues[sampleFPSValuesKey] = fps;//dodajemy fps do tablicy
					sampleFPSValuesKey = sampleFPSValuesKey + 1;//zwiekszamy indeks tablicy
				}else{//tak dotarlismy do konca
					// Runs on the frame after the 20th sample is stored.
					sampleFPS = false;//zakończmy sumowania wartości fps'ów
					float sumFPS = 0f;

					//sumuj kazdą wartość fps z tablicy
					for(int i=0; i < sampleFPSValues.Length; i++){
						sumFPS = sumFPS + sampleFPSValues[i];
					}

					//wyliczamy średnią wartość fps
					averageFPS = sumFPS / sampleFPSValues.Length;

					//jesli jest za niska - poinformuj o tym - wyłącz ten skrypt i pobudź odpowiedź
					if(averageFPS < averageFPSTreshold){
						this.enabled =  false;
						EventManager.TriggerEvent("LowFPS");
					}else{//jesli FPS jest ok - wyłącz ten skrypt
						this.enabled =  false;
					}

					Debug.Log("Stoping SampleFPS with average: "+averageFPS);
				}
			}
		}
		
	}
}
