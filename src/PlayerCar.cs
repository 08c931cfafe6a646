/*
 * Routes 2D trigger contacts by the other collider's tag to a hit handler on a component found on
 * that collider's parent; tags other than these three are ignored.
 */
using UnityEngine;


public class PlayerCar : MonoBehaviour {
  void OnTriggerEnter2D(Collider2D collider) {
    switch (collider.tag) {
      case "Enemy": 
        Animal animal = collider.transform.parent.GetComponent<Animal>();
        // When the parent has no Animal, the grandparent is tried instead.
        if (animal == null)
          animal = collider.transform.parent.parent.GetComponent<Animal>();
        
        if(animal)
          animal.HandleJetHit();
        
        break;
      case "Vehicle": 
        Vehichle vehicle = collider.transform.parent.GetComponent<Vehichle>();

        if (vehicle)
          vehicle.HandleJetHit();
        
        break;
      case "Obstacle": 
        StaticObstacle obstacle = collider.transform.parent.GetComponent<StaticObstacle>();
        
        if (obstacle)
          obstacle.HandleJetHit(collider.gameObject);
        
        break;

    }

  }

}
