/*
 * Builds a marquee across the collider's width. At Start it instantiates one paused, tweened
 * letter or sprite per character for each iteration, plus blank spacers, and queues them as
 * waiting. One coroutine launches a waiting letter every letterDelay; the other, after one
 * travelTime, moves the oldest traveling letter back to waiting at the same rate, so the message
 * cycles endlessly. Reset rewinds all letters, rotates firstLetter to the head of the queue and
 * restarts unless it is waiting for a trigger.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Holoville.HOTween;


public class ScrollingMessage : GameActor, CheckpointListener
{
	public string text;
	public int iterations = 2;
	public float speed;
	public Color textColor = Color.green;
	public List<Sprite> spriteList;

	Queue<HOTweenComponent> waitingLetters;
	Queue<HOTweenComponent> travelingLetters;
	HOTweenComponent firstLetter;

	float travelTime;
	float letterDelay;
	Vector3 letterStartPos;
	Vector3 letterVector;
	bool started = false;
	bool startOnTrigger = false;

	new Collider collider;

	public const float LetterHalfWidth = 0.65f;
	public const int IterationSpaces = 2;


	public override void ResetActor()
	{
		StopAllCoroutines();

		// Move all letters to their correct starting position
		// Now all travelingLetters are in waitingLetters
		HOTweenComponent letter = null;
		while(travelingLetters.Count != 0)
		{
			letter = travelingLetters.Dequeue();
			letter.transform.position = letterStartPos;
			waitingLetters.Enqueue( letter );
		}

		// Pause all tweens
		foreach(HOTweenComponent waitingLetter in waitingLetters)
			waitingLetter.generatedTweeners[0].Pause();

		// Replace the first letter at the head of the list
		while(waitingLetters.Peek() != firstLetter)
			waitingLetters.Enqueue( waitingLetters.Dequeue() );
		
		// Restart animations
		started = !startOnTrigger || NoReset;
		if(started)
		{
			StartCoroutine( Coroutine_SendLetters() );
			StartCoroutine( Coroutine_ScrollLetters() );
		}
	}

	protected override void Start()
	{
		base.Start();

		collider = GetComponent<Collider>();

		waitingLetters = new Queue<HOTweenComponent>();
		travelingLetters = new Queue<HOTweenComponent>();

		// Time for a letter to cross the whole collider plus its own width; width 10 and speed 2
		// give (10 + 1.3) / 2 = 5.65 s.
		travelTime = (collider.bounds.size.x + LetterHalfWidth * 2) / speed;

		// One letter width of travel between launches keeps letters adjacent; at speed 2 this is
		// 0.65 s.
		letterDelay = (LetterHalfWidth * 2) / speed;

		letterStartPos = new Vector3(collider.bounds.max.x + LetterHalfWidth, collider.bounds.center.y, 0);

		// Relative x move from just right of the bounds to just left of them, applied as the
		// tween's relative offset.
		letterVector = new Vector3(collider.bounds.min.x - LetterHalfWidth - letterStartPos.x, 0f, 0f);
		HOTweenComponent iterLetter;
		TweenParms parms;

		// The character '|' splits the text: numeric parts pick spriteList entries in order, and
		// the other parts are joined with '#' placeholders. For example, 'A|0|B' gives the text
		// 'A#B' and one sprite.
		string[] splitted = text.Split('|');
		List<Sprite> sprites = null;
		if(splitted.Length != 1)
		{
			text = string.Empty;
			sprites = new List<Sprite>();
			int n;
			for(int i=0; i<splitted.Length; i++)
			{
				if(int.TryParse(splitted[i], out n))
					sprites.Add( spriteList[n] );
				else
				{
					if(i != splitted.Length-1)
						text += splitted[i]+'#';
					else
						text += splitted[i];
				}
			}
		}

		for(int i=0; i<iterations; i++)
		{
			int spriteIndex = 0;
			// The IterationSpaces extra slots past the text become blank letters that separate the
			// repeats.
			for(int j=0; j<text.Length+IterationSpaces ; j++)
			{
				if(j>text.Length-1 || text[j] !='#')
				{
					iterLetter = (Instantiate(GD.PrefabScrollingLetter) as GameObject).GetComponent<HOTweenComponent>();
					iterLetter.GetComponent<TextMesh>().text = j<text.Length ? string.Empty + text[j] : " " ;
					iterLetter.GetComponent<TextMesh>().color = textColor;
				}
				else
				{
					iterLetter = (Instantiate(GD.PrefabScrollingSprite) as GameObject).GetComponent<HOTweenComponent>();
					// Every repeat shows the same sprites, one entry of sprites per '#'.
					iterLetter.GetComponent<SpriteRenderer>().sprite = sprites[spriteIndex];
					spriteIndex++;

				}
				iterLetter.transform.position = new Vector3(letterStartPos.x, letterStartPos.y, letterStartPos.z);
				iterLetter.transform.parent = transform;

				parms = new TweenParms();
				parms.Prop("localPosition", letterVector, true);
				parms.TimeScale(1f);
				parms.Loops( 1 );
				parms.UpdateType(UpdateType.Update);
				parms.Ease(EaseType.Linear);
				parms.Delay(0f);
				parms.AutoKill(false);

				// Tweens are built paused with AutoKill off, so Restart can replay them from
				// letterStartPos on every lap.
				iterLetter.generatedTweeners[0].ResetAndChangeParms(TweenType.To, travelTime, parms);
				iterLetter.generatedTweeners[0].Pause();

				waitingLetters.Enqueue(iterLetter);
				// This is reassigned on each iteration, so it ends as the first letter of the last
				// iteration.
				if(j == 0)
					firstLetter = iterLetter;
			}
		}

		Checkpoint.Register(this);

		if(!startOnTrigger)
		{
			StartCoroutine( Coroutine_SendLetters() );
			StartCoroutine( Coroutine_ScrollLetters() );
			started = true;
		}
	}

	IEnumerator Coroutine_SendLetters()
	{
		while(true)
		{
			if(waitingLetters.Count != 0)
			{
				HOTweenComponent t = waitingLetters.Dequeue();
				t.generatedTweeners[0].Restart();
				travelingLetters.Enqueue(t);
			}
			yield return new WaitForSeconds(letterDelay);
		}
	}

	IEnumerator Coroutine_ScrollLetters()
	{
		// The first launched letter finishes its trip after travelTime. From then on, each
		// letterDelay recycles the oldest letter, matching the send rate.
		yield return new WaitForSeconds(travelTime);
		while(true)
		{
			waitingLetters.Enqueue(travelingLetters.Dequeue());
			yield return new WaitForSeconds(letterDelay);
		}
	}

	public override void OnGenericTriggerInit ()
	{
		startOnTrigger = true;
	}

	public override void OnGenericTriggerEnter ()
	{
		if(started)
			return;
		StartCoroutine( Coroutine_SendLetters() );
		StartCoroutine( Coroutine_ScrollLetters() );
		started = true;
	}

	/// <summary>
	/// A checkpoint taken while the message is running sets NoReset, so ResetActor restarts it even
	/// when it is bound to a trigger.
	/// </summary>
	public void OnCheckpoint(Checkpoint checkpoint)
	{
		if(started)
			NoReset = true;
	}
}
