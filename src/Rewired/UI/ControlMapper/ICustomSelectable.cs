using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Rewired.UI.ControlMapper {

    public interface ICustomSelectable : ICancelHandler {

        /// <summary>
        /// The disabled highlighted sprite.
        /// </summary>
        Sprite disabledHighlightedSprite { get; set; }
        /// <summary>
        /// The disabled highlighted color.
        /// </summary>
        Color disabledHighlightedColor { get; set; }
        /// <summary>
        /// The Animator trigger to use if your control is targeted for animation.
        /// </summary>
        string disabledHighlightedTrigger { get; set; }
        /// <summary>
        /// If true, then this control will automatically navigate up to the control above it if the selectable directions
        /// above it are disabled.
        /// This is useful when working with control maps that use column types with different 
        /// layouts because the number of actions may vary between columns. This will ensure the player
        /// can always navigate to all navigation directions.
        /// </summary>
        bool autoNavUp { get; set; }
        /// <summary>
        /// If true, then this control will automatically navigate down to the control below it if the selectable directions
        /// below it are disabled.
        /// This is useful when working with control maps that use column types with different 
        /// layouts because the number of actions may vary between columns. This will ensure the player
        /// can always navigate to all navigation directions.
        /// </summary>
        bool autoNavDown { get; set; }
        /// <summary>
        /// If true, then this control will automatically navigate left to the control left of it if the selectable directions
        /// left of it are disabled.
        /// This is useful when working with control maps that use column types with different 
        /// layouts because the number of actions may vary between columns. This will ensure the player
        /// can always navigate to all navigation directions.
        /// </summary>
        bool autoNavLeft { get; set; }
        /// <summary>
        /// If true, then this control will automatically navigate right to the control right of it if the selectable directions
        /// right of it are disabled.
        /// This is useful when working with control maps that use column types with different 
        /// layouts because the number of actions may vary between columns. This will ensure the player
        /// can always navigate to all navigation directions.
        /// </summary>
        bool autoNavRight { get; set; }
        /// <summary>
        /// Lets listeners react to cancel without implementing ICancelHandler themselves.
        /// </summary>
        event UnityAction CancelEvent;
    }
}
