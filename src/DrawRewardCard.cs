/*
 * Runs a four-card pick-a-reward panel. Cards are dealt face down and faded in, and the player
 * taps one. That card is flipped and reported through onAquireRewardEvent. The other cards are
 * then either flipped face up or faded straight away, and the chosen card moves and scales onto a
 * focus point while a button fades in. Each stage starts the next from the completion callback of
 * its last animation, using a counter of pending animations. Redraw reverses the focus and deals
 * new rewards into the unpicked cards.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CommonUtils;

public class DrawRewardCard : MonoBehaviour
{
       /// <summary>
       /// Raised once per accepted click, right after the card is marked selected and before any of
       /// its animations run.
       /// </summary>
       public event Action<RewardCardController> onAquireRewardEvent;
       /// <summary>
       /// onFocusStartEvent and onFocusFinishEvent are raised at the start and end of
       /// FocusOnSelectedCard; both pass the selected card.
       /// </summary>
       public event Action<RewardCardController> onFocusStartEvent;
       public event Action<RewardCardController> onFocusFinishEvent;

       [SerializeField]
       private GameObject button;

       [SerializeField]
       private RectTransform focusPoint;

       /// <summary>
       /// Target scale of the chosen card at the focus point; the z scale is set to 1 here and
       /// reset to 1 by UnfocusSelectedCard.
       /// </summary>
       public Vector2 focusScale = new Vector2(1.32f, 1.32f);

       /// <summary>
       /// Where the chosen card moves to. If it is still null when InitPanelDrawCards runs, it
       /// falls back to focusPoint, so callers may assign it beforehand to override.
       /// </summary>
       public GameObject focus { get; set; }

       /// <summary>
       /// Chooses the branch after a pick: true flips the other cards face up before they fade out,
       /// false fades them out at once.
       /// </summary>
       public bool shouldShowUnselectedCards { get; set; }

       // position of 4 cards
       private Dictionary<GameObject, Vector3> originPositions = new Dictionary<GameObject, Vector3>();
       // 4 card controllers
       private RewardCardController[] rewardCards = new RewardCardController[4];

       /// <summary>
       /// Each counter holds animations started but not yet finished; the callback that brings it
       /// back to zero starts the next stage. drawCardFadingCount is shared by fade-out and
       /// fade-in, which run at different times.
       /// </summary>
       private int drawCardFlipCount;
       private int drawCardFadingCount;
       /// <summary>
       /// Stays false until the first fade-in completes, and again from each accepted click until
       /// the next fade-in completes.
       /// </summary>
       private bool interactable;
       /// <summary>
       /// Null until the first click. The fade methods compare against it, so before any pick every
       /// card counts as unselected.
       /// </summary>
       private RewardCardController selectedCard;

       // the initial call to draw the 4 cards
       public void InitPanelDrawCards(RewardCardController.Reward[] rewards)
    {
              if (focus == null)
              {
                     focus = focusPoint.gameObject;
              }
              button.SetActive(false);

              // Children named Card1 to Card4 fill slots 0 to 3; a missing child makes Find return
              // null and the GetComponent call throw.
              for (int i = 1; i <= 4; ++i)
              {
                     RewardCardController rewardCard = transform.Find("Card" + i).GetComponent<RewardCardController>();
                     rewardCards[i - 1] = rewardCard;
              }

              for (int i = 0; i < rewardCards.Length; ++i)
              {
                     RewardCardController rewardCard = rewardCards[i];
                     // Start positions are captured before any focus animation so
                     // UnfocusSelectedCard can send the card back. Dictionary.Add throws on a
                     // repeated key, so this method must run only once per instance.
                     originPositions.Add(rewardCard.gameObject, rewardCard.transform.position);
                     // Cards start transparent; FadeInUnselectedCards below raises them to 1 and
                     // then enables clicks.
                     rewardCard.GetComponent<CanvasGroup>().alpha = 0;

                     RewardCardController card = rewardCard.GetComponent<RewardCardController>();
                     // rewards must hold at least four entries; entry i goes to the card in slot
                     // i.
                     card.Init(rewards[i]);
                     // The listener captures this card, so each back button reports its own card.
                     card.cardBackButton.onClick.AddListener(delegate { OnClickDrawCard(card); });
              }

              FadeInUnselectedCards();
       }

       // when close button clicked, proceed to next draw
       public void Redraw(RewardCardController.Reward[] rewards)
       {
              // New rewards are taken in order only for cards not marked selected. With one picked
              // card, rewards[0..2] go to the other three in slot order, and the picked card keeps
              // its reward and front.
              int idx = 0;
              for (int i = 0; i < rewardCards.Length; ++i)
              {
                     RewardCardController rewardCard = rewardCards[i];
                     if (!rewardCard.selected)
                     {
                            rewardCard.Init(rewards[idx++]);
                     }
              }

              // Needs a prior pick: it moves selectedCard back, then fades the other cards in,
              // which re-enables clicks.
              UnfocusSelectedCard();
       }

       private void OnClickDrawCard(RewardCardController card)
       {
              // Dropping clicks while not interactable stops a second tap, or a tap during an
              // animation, from selecting another card.
              if (interactable)
              {
                     interactable = false;
                     selectedCard = card;
                     selectedCard.selected = true;

                     AquireReward(selectedCard);
                     // RewardCardController.Update shows the front or back from the card's facing
                     // relative to the main camera, so this rotation is what decides the visible
                     // face.
                     ActionRunFlip flipSelectedCard = new ActionRunFlip(this, selectedCard.transform, new Vector3(0, 90, 0), 0.5f);
                     if (shouldShowUnselectedCards)
                     {
                            ActionRunCallFunc flipUnrevealedCards = new ActionRunCallFunc(this, delegate 
                                   {
                                          FlipUnrevealedCards();
                                   });
                            // The remaining cards start flipping after the selected card's flip
                            // plus a 0.5 s wait.
                            new ActionRunSequence(this, flipSelectedCard, new ActionRunWait(this, 0.5f), flipUnrevealedCards).Run();
                     }
                     else
                     {
                            ActionRunCallFunc fadeOutUnselectedCards = new ActionRunCallFunc(this, delegate
                                   {
                                          FadeOutUnSelectedCards();
                                   });
                            new ActionRunSequence(this, flipSelectedCard, new ActionRunWait(this, 0.5f), fadeOutUnselectedCards).Run();
                     }
              }
       }

       public virtual void FlipUnrevealedCards()
       {
              float flipDuration = 0.75f;
              drawCardFlipCount = 0;
              int count = 0;
              for (int i = 0; i < rewardCards.Length; ++i)
              {
                     RewardCardController card = rewardCards[i];
                     if (!card.selected)
                     {
                            ++drawCardFlipCount;

                            // Starts are staggered by 0.5625 s per card (0.75 × 0.75 × count).
                            // With three unpicked cards they begin at 0, 0.5625 and 1.125 s,
                            // overlapping because each flip lasts 0.75 s.
                            ActionRunWait wait = new ActionRunWait(this, flipDuration * 0.75f * count++);
                            ActionRunFlip flip = new ActionRunFlip(this, card.transform, new Vector3(0, 90, 0), flipDuration);
                            new ActionRunSequence(this, wait, flip, new ActionRunCallFunc(this, delegate 
                                   {
                                          // Only the last flip to finish sees zero. After a
                                          // further second it starts the fade-out.
                                          --drawCardFlipCount;
                                          if (drawCardFlipCount == 0)
                                          {
                                                 new ActionRunSequence(this, new ActionRunWait(this, 1.0f), new ActionRunCallFunc(this, delegate
                                                        {
                                                               FadeOutUnSelectedCards();
                                                        })).Run();
                                          }
                                   })).Run();
                     }
              }
       }

       public virtual void FadeOutUnSelectedCards()
       {
              drawCardFadingCount = 0;
              int count = 0;
              for (int i = 0; i < rewardCards.Length; ++i)
              {
                     RewardCardController card = rewardCards[i];
                     // Compares with selectedCard rather than the selected flag, so every card
                     // other than the picked one fades.
                     if (card != selectedCard)
                     {
                            ++drawCardFadingCount;
                            // Fades start 0.2 s apart (0, 0.2, 0.4 s for three cards) and each
                            // takes 0.5 s.
                            ActionRunWait wait = new ActionRunWait(this, 0.2f * count++);
                            ActionRunAlphaChangeTo fadeOut = new ActionRunAlphaChangeTo(this, new CanvasGroupAlphaAccessor(card.GetComponent<CanvasGroup>()), 0, 0.5f);
                            new ActionRunSequence(this, wait, fadeOut, new ActionRunCallFunc(this, delegate 
                                   {
                                          --drawCardFadingCount;
                                          // The faded card is deactivated so its button gets no
                                          // taps; FadeInUnselectedCards reactivates it.
                                          card.gameObject.SetActive(false);
                                          if (drawCardFadingCount == 0)
                                          {
                                                 FocusOnSelectedCard();
                                          }
                                   })).Run();
                     }
              }
       }

       public virtual void FocusOnSelectedCard()
       {
              // Move and scale share the 0.75 s duration and are grouped in one ActionRunSpawn
              // step between the start callback and the button reveal.
              ActionRunMoveTo move = new ActionRunMoveTo(this, selectedCard.transform, focus.transform.position, 0.75f);
              ActionRunScaleTo scale = new ActionRunScaleTo(this, selectedCard.transform, new Vector3(focusScale.x, focusScale.y, 1), 0.75f);
              CanvasGroupAlphaAccessor accessor = new CanvasGroupAlphaAccessor(button.GetComponent<CanvasGroup>());
              new ActionRunSequence(this,
                     new ActionRunCallFunc(this, delegate
                            {
                                   if (onFocusStartEvent != null)
                                   {
                                          onFocusStartEvent(selectedCard);
                                   }
                            }),
                     new ActionRunSpawn(this, move, scale),
                     new ActionRunCallFunc(this, delegate
                            {
                                   button.SetActive(true);
                                   // Alpha is reset to 0 right after activation, so the button
                                   // fades in from transparent instead of appearing at its
                                   // previous alpha.
                                   accessor.alpha = 0;
                            }),
                     new ActionRunAlphaChangeTo(this, accessor, 1, 0.5f),
                     new ActionRunCallFunc(this, delegate
                            {
                                   if (onFocusFinishEvent != null)
                                   {
                                          onFocusFinishEvent(selectedCard);
                                   }
                            })).Run();
       }

       public virtual void UnfocusSelectedCard()
       {
              // Throws if no card has been picked, since selectedCard is then null, or if
              // InitPanelDrawCards never recorded this card's origin.
              ActionRunMoveTo move = new ActionRunMoveTo(this, selectedCard.transform, originPositions[selectedCard.gameObject], 0.75f);
              ActionRunScaleTo scale = new ActionRunScaleTo(this, selectedCard.transform, new Vector3(1, 1, 1), 0.75f);
              CanvasGroupAlphaAccessor accessor = new CanvasGroupAlphaAccessor(button.GetComponent<CanvasGroup>());
              ActionRunAlphaChangeTo fadeOutButton = new ActionRunAlphaChangeTo(this, accessor, 0, 0.5f);
              new ActionRunSequence(this,
                     fadeOutButton,
                     new ActionRunSpawn(this, move, scale),
                     new ActionRunCallFunc(this, delegate
                            {
                                   // The button is hidden only after its fade-out and the card's
                                   // return; then the other cards fade back in.
                                   button.SetActive(false);
                                   FadeInUnselectedCards();
                            })).Run();
       }

       public virtual void FadeInUnselectedCards()
       {
              drawCardFadingCount = 0;
              int count = 0;
              for (int i = 0; i < rewardCards.Length; ++i)
              {
                     RewardCardController card = rewardCards[i];
                     if (card != selectedCard)
                     {
                            ++drawCardFadingCount;
                            // Reactivates cards hidden by FadeOutUnSelectedCards before fading
                            // them from their current alpha up to 1.
                            card.gameObject.SetActive(true);
                            ActionRunWait wait = new ActionRunWait(this, 0.2f * count++);
                            ActionRunAlphaChangeTo fadeIn = new ActionRunAlphaChangeTo(this, new CanvasGroupAlphaAccessor(card.GetComponent<CanvasGroup>()), 1, 0.5f);
                            new ActionRunSequence(this, wait, fadeIn, new ActionRunCallFunc(this, delegate 
                                   {
                                          --drawCardFadingCount;
                                          if (drawCardFadingCount == 0)
                                          {
                                                 // Clicks are accepted again only once every fade-in
                                                 // in this batch has finished.
                                                 interactable = true;
                                          }
                                   })).Run();
                     }
              }
       }

       private void AquireReward(RewardCardController selectedCard)
       {
              if (onAquireRewardEvent != null)
              {
                     onAquireRewardEvent(selectedCard);
              }
       }
}
