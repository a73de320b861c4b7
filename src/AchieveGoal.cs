/*
 * Tracks one achievement that completes on a true flag, when an integer count reaches its maximum,
 * or when accumulated time reaches its maximum. The constructor records the kind in type, but the
 * update overloads do not check it. Every overload does nothing once gotten is set. On completion
 * an overload posts a Notification, adds reward to both point totals in GameOptions and steps the
 * goals at indices 16, 17 and 18 by one. Because gotten is set before that cascade, a cascaded
 * goal that is already complete ignores the extra call.
 */
using System;
using System.Collections.Generic;

namespace GravityPong
{
    public class AchieveGoal
    {
        /// <summary>
        /// Shared by every goal and added to on each completion without a null check, so it must be
        /// assigned before any goal completes.
        /// </summary>
        public static List<Notification> Notifications;
        public bool gotten;
        public int reward;
        public int rank;
        public int numProgress;
        public int numProgressMax;
        public float timeProgress;
        public float timeProgressMax;
        public String name;
        public String description;
        public String ndescription;
        public AchieveType type;

        /// <summary>
        /// Builds a CHECKBOX goal with placeholder text, rank 0 and reward 0.
        /// </summary>
        public AchieveGoal() : this("default", "default", 0, 0, "default")
        { }

        public AchieveGoal(String n, String d, int r, int bounty, String nd)
        {
            name = n;
            description = d;
            ndescription = nd;
            rank = r;
            reward = bounty;
            gotten = false;
            type = AchieveType.CHECKBOX;
        }

        /// <summary>
        /// An int progressMax picks this NUMBER overload and a float picks the TIME one below, so 5
        /// versus 5f decides which counter the goal uses.
        /// </summary>
        public AchieveGoal(String n, String d, int r, int bounty, int progressMax, String nd) : this(n, d, r, bounty, nd) 
        {
            numProgressMax = progressMax;
            type = AchieveType.NUMBER;
        }

        public AchieveGoal(String n, String d, int r, int bounty, float progressMax, String nd)
            : this(n, d, r, bounty, nd)
        {
            timeProgressMax = progressMax;
            type = AchieveType.TIME;
        }

        /// <summary>
        /// Only a true collected completes the goal; false leaves it untouched.
        /// </summary>
        public void update(GameOptions options, bool collected)
        {
            if (!gotten)
            {
                if (collected)
                {
                    Notifications.Add(new Notification(name, ndescription, rank));
                    gotten = true;
                    // Sets tsong2on only on the award that carries unlockedPoints from below
                    // 500000 to 500000 or more. For example, 499900 plus a reward of 200 reaches
                    // 500100 and sets it, while a total already at 500000 never sets it again.
                    if (options.unlockedPoints < 500000 && options.unlockedPoints + reward >= 500000)
                        options.tsong2on = true;
                    options.unlockedPoints += reward;
                    options.achievePoints += reward;
                    options.achieveGoals[16].update(options, 1);
                    options.achieveGoals[17].update(options, 1);
                    options.achieveGoals[18].update(options, 1);
                }
            }
        }

        public void update(GameOptions options, int increment)
        {
            if (!gotten)
            {
                // Overshoot is clamped: with a max of 10, progress 8 plus increment 5 reaches 13
                // and is stored as 10. A goal whose max stays 0 completes on any call, even with
                // increment 0.
                numProgress += increment;
                if (numProgress >= numProgressMax)
                {
                    numProgress = numProgressMax;
                    Notifications.Add(new Notification(name, ndescription, rank));
                    gotten = true;
                    if (options.unlockedPoints < 500000 && options.unlockedPoints + reward >= 500000)
                        options.tsong2on = true;
                    options.unlockedPoints += reward;
                    options.achievePoints += reward;
                    options.achieveGoals[16].update(options, 1);
                    options.achieveGoals[17].update(options, 1);
                    options.achieveGoals[18].update(options, 1);
                }
            }
        }

        public void update(GameOptions options, float increment)
        {
            if (!gotten)
            {
                timeProgress += increment;
                if (timeProgress >= timeProgressMax)
                {
                    timeProgress = timeProgressMax;
                    Notifications.Add(new Notification(name, ndescription, rank));
                    gotten = true;
                    if (options.unlockedPoints < 500000 && options.unlockedPoints + reward >= 500000)
                        options.tsong2on = true;
                    options.unlockedPoints += reward;
                    options.achievePoints += reward;
                    options.achieveGoals[16].update(options, 1);
                    options.achieveGoals[17].update(options, 1);
                    options.achieveGoals[18].update(options, 1);
                }
            }
        }
    }
}
