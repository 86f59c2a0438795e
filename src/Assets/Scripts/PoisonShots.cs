/*
 * Drives a drifting poison cloud that moves along Dir at one unit per second. Every 0.25 seconds
 * it hits one random enemy hitbox within 3.8 units; it stops its particles at 4 seconds and
 * destroys itself at 5.
 */
using UnityEngine;

public class PoisonShots : MonoBehaviour {
	Transform _Transform;
	
	public ParticleSystem Particles;
	public ParticleSystem Particles2;
	
	public bool isMine = false;
	
	float Timer;
	float LifeTimer;
	
	public Vector3 Dir = Vector3.zero;
	
	
	
	void Start(){
		_Transform = transform;
		
		Particles.transform.localPosition = Vector3.forward * -6;
		Particles2.transform.localPosition = Vector3.forward * -6;
	}
	
	void Update(){
		if(MainNetwork.GamePaused) return;
		
		
		_Transform.position += Dir.normalized * Time.deltaTime;
		
		LifeTimer += Time.deltaTime;
		if(LifeTimer >= 4 && Particles.isPlaying){
			Particles.Stop();
			Particles2.Stop();
		}
		
		if(LifeTimer >= 5)
			Destroy(gameObject);
		
			
		
		Timer -= Time.deltaTime;
		// Timer starts at zero, so the first pulse fires on the first unpaused frame; every copy
		// plays the hit effect, but only the one with isMine deals 0.8 damage.
		if(Timer <= 0 && LifeTimer <= 5){
			Timer = 0.25f;
			
			Collider[] Cols = Physics.OverlapSphere(_Transform.position, 3.8f, LayerMask.GetMask(new string[]{"EnemyHitBox"}));
			
			
			
			if(Cols.Length > 0){
				EnemyVars _EnemyVars = Cols[Random.Range(0, Cols.Length)].GetComponent<HitBox>().Enemy.GetComponent<EnemyVars>();
				_EnemyVars.DoHitEffect();
				
				if(isMine) _EnemyVars.DealDamage(0.8f);
			}
		}
	}
}
